using System;
using UnityEngine;

/// <summary>
/// A pose (position and rotation) kept apart from any Transform; converting a Transform takes its
/// world pose.
/// </summary>
[Serializable]
public struct SavedTransform
{
    public Vector3 position;
    public Quaternion rotation;

    public SavedTransform(Vector3 position, Quaternion rotation)
    {
        this.position = position;
        this.rotation = rotation;
    }

    public static explicit operator SavedTransform(Transform t)
    {
        return new SavedTransform(t.position, t.rotation);
    }

    /// <summary>
    /// Takes a pose given relative to this one into the space this one is in.
    /// </summary>
    public SavedTransform TransformTransform(SavedTransform localTransform)
    {
        return new SavedTransform(position + rotation * localTransform.position, rotation * localTransform.rotation);
    }

    /// <summary>
    /// The reverse of TransformTransform: gives a pose relative to this one.
    /// </summary>
    public SavedTransform InverseTransformTransform(SavedTransform worldTransform)
    {
        Quaternion inverse = Quaternion.Inverse(rotation);
        return new SavedTransform(inverse * (worldTransform.position - position), inverse * worldTransform.rotation);
    }
}
