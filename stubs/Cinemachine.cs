// Plain stand-in for Cinemachine (Unity.Cinemachine): data only, no camera is driven.
using UnityEngine;

namespace Unity.Cinemachine
{
    public struct PrioritySettings { public bool Enabled; }
    public class CinemachineCamera : MonoBehaviour { public PrioritySettings Priority; }
    public class CinemachineConfiner3D : MonoBehaviour { public Collider BoundingVolume; }
    public class CinemachinePositionComposer : MonoBehaviour { public float CameraDistance; }
}
