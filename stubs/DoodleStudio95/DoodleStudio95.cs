// Stand-in for the DoodleStudio95 package: an animation file is a named placeholder and the
// animator keeps the file it was last given.
using UnityEngine;

namespace DoodleStudio95
{
    public class DoodleAnimationFile : ScriptableObject { }

    public class DoodleAnimator : MonoBehaviour
    {
        public DoodleAnimationFile File;

        public void ChangeAnimation(DoodleAnimationFile file) => File = file;
    }
}
