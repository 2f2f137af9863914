/*
 * Copies each rendered camera image to its destination through the assigned material in one
 * full-screen pass.
 */
using UnityEngine;

public class BravaNiaPlayerEffects : MonoBehaviour
{
	[SerializeField]
	private Material _material;

	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		Graphics.Blit(source, destination, _material);
	}
}
