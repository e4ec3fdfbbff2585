/*
 * Checks helper scripts outside the game scenes: an eased value, pose conversion between local and
 * world space, and a destroy callback. Tests that touch the engine call EngineHost.Reset first, so
 * objects from earlier tests are gone.
 */
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ScriptTests
{
    [Fact]
    public void MovingValueEasesToItsTargetAndHoldsStillWhilePaused()
    {
        XUMovingValue moving = new XUMovingValue { value = 0, targetValue = 10 };
        // Fifty steps of 0.02 s add up to the one-second pause, during which the value must not
        // move.
        moving.pause(1);
        for (int i = 0; i < 50; i++) moving.Update(0.02f);
        Assert.Equal(0, moving.value);

        // Each step moves the value toward the target and never past it; it ends holding the target.
        void EasesTo(float target)
        {
            moving.targetValue = target;
            // 600 steps give twelve seconds to settle; each step is checked against the range
            // between the previous value and the target, so any overshoot fails.
            for (int i = 0; i < 600; i++)
            {
                float previous = moving.value;
                moving.Update(0.02f);
                Assert.InRange(moving.value, System.Math.Min(previous, target), System.Math.Max(previous, target));
            }
            Assert.Equal(target, moving.value);
        }
        EasesTo(10);
        // Once settled, the speed is also near zero (to three places), so the move to -4 starts
        // from rest.
        Assert.Equal(0, moving.speed, 3);
        EasesTo(-4);
    }

    [Fact]
    public void PoseGoesThroughTransformTransformAndBack()
    {
        EngineHost.Reset();
        Transform frame = new GameObject("frame").transform;
        frame.position = new Vector3(3, -2, 1);
        frame.rotation = Quaternion.Euler(0, 0, 90);
        SavedTransform local = new SavedTransform(new Vector3(1, 0, 0), Quaternion.Euler(0, 0, 30));

        // Rotating the local offset (1, 0, 0) by 90° gives (0, 1, 0); adding the frame position
        // (3, -2, 1) gives (3, -1, 1), and the angles add up to 120°.
        SavedTransform world = frame.TransformTransform(local);
        Assert.True(world.position == new Vector3(3, -1, 1));
        Assert.True(world.rotation == Quaternion.Euler(0, 0, 120));

        SavedTransform back = frame.InverseTransformTransform(world);
        Assert.True(back.position == local.position);
        Assert.True(back.rotation == local.rotation);
    }

    [Fact]
    public void SetWorldFromLocalSetsTheWorldRotationUnderARotatedParent()
    {
        EngineHost.Reset();
        Transform parent = new GameObject("parent").transform;
        parent.rotation = Quaternion.Euler(0, 0, 90);
        Transform child = new GameObject("child").transform;
        child.SetParent(parent);
        Transform source = new GameObject("source").transform;
        source.localPosition = new Vector3(2, 5, 0);
        source.localRotation = Quaternion.Euler(0, 0, 45);

        // The source's local pose becomes the child's world pose, so the parent's 90° turn has to
        // be taken out of the child's local values.
        child.SetWorldFromLocal(source);

        Assert.True(child.position == new Vector3(2, 5, 0));
        Assert.True(child.rotation == Quaternion.Euler(0, 0, 45));
    }

    [Fact]
    public void OnDestroyCallbackerCallsBackOnceTheObjectIsDestroyed()
    {
        EngineHost.Reset();
        EngineHost.AddScene("Empty", () => { });
        EngineHost.LoadScene(0);
        GameObject target = new GameObject("target");
        Transform other = new GameObject("other").transform;
        int calls = 0;
        GameObject reported = null;
        OnDestroyCallbacker.AddOnDestroyedCallback(target.transform, g => { calls++; reported = g; });
        OnDestroyCallbacker.AddOnDestroyedCallback(other, g => calls += 100);

        // Destroy is deferred, so no callback fires until the next frame; the other object lives
        // on, so its +100 never adds.
        Object.Destroy(target);
        Assert.Equal(0, calls);
        EngineHost.Frame();

        Assert.Equal(1, calls);
        Assert.Same(target, reported);
        // A destroyed object compares equal to null through Unity's overloaded ==.
        Assert.True(target == null);
    }
}
