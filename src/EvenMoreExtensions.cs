/*
 * Extension methods on Unity's Transform that either route transform composition through the
 * SavedTransform conversion or copy position and rotation between transforms. Each copy helper
 * writes only position and rotation, leaving scale untouched, and each name states which space is
 * read and which is written.
 */
using UnityEngine;

public static class EvenMoreExtensions
{
    public static SavedTransform TransformTransform(this Transform realTransform, SavedTransform localTransform)
    {
        // The Transform is converted to a SavedTransform first, so the composition runs entirely
        // on SavedTransform's own method.
        return ((SavedTransform)realTransform).TransformTransform(localTransform);
    }
    public static SavedTransform InverseTransformTransform(this Transform realTransform, SavedTransform worldTransform)
    {
        return ((SavedTransform)realTransform).InverseTransformTransform(worldTransform);
    }


    /// <summary>
    /// Writes the saved position and rotation into local space, relative to the parent.
    /// </summary>
    public static void SetLocalTransform(this Transform thiss, SavedTransform st)
    {
        thiss.localPosition = st.position;
        thiss.localRotation = st.rotation;
    }

    public static void SetLocalFromLocal(this Transform thiss, Transform st)
    {
        thiss.localPosition = st.localPosition;
        thiss.localRotation = st.localRotation;
    }
    /// <summary>
    /// Reads the source's world pose but writes it as this transform's local pose.
    /// </summary>
    public static void SetLocalFromWorld(this Transform thiss, Transform st)
    {
        thiss.localPosition = st.position;
        thiss.localRotation = st.rotation;
    }
    /// <summary>
    /// Reads the source's local pose and writes it as this transform's world pose.
    /// </summary>
    public static void SetWorldFromLocal(this Transform thiss, Transform st)
    {
        thiss.position = st.localPosition;
        thiss.rotation = st.localRotation;
    }
}
