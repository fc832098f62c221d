using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks a Transform as one of the fixed parents that views and pooled objects go under.
/// </summary>
public class ParentRoot : MonoBehaviour
{
    public enum RootType
    {
        ExteralParentRoot, ExteralStaticParentRoot, ParentRoot3D, PopParentRoot, SongDisplayParentRoot
    }

    public RootType type;
    private static Dictionary<RootType, Transform> roots = new Dictionary<RootType, Transform>();

    private void Awake()
    {
        roots[type] = transform;
    }

    public static Transform FindParent(RootType _type)
    {
        Transform _t;
        roots.TryGetValue(_type, out _t);
        return _t;
    }
}
