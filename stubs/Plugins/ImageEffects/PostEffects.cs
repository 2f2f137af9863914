// Replacement for the SMAA, Sunshafts and SENaturalBloomAndDirtyLens image-effect plug-ins (renderer, not available): plain MonoBehaviours keeping the values set on them; nothing is drawn.
using UnityEngine;

public class SMAA : MonoBehaviour
{
}

public class Sunshafts : MonoBehaviour
{
	public Transform SunTransform;
}

public class SENaturalBloomAndDirtyLens : MonoBehaviour
{
}
