/*
 * Applies tone mapping to the camera image, also in edit mode. Awake builds a material from a
 * shader looked up by name, or disables the component if that shader is missing. Each frame is
 * then blitted with the material pass chosen by the mapper type, and the material is destroyed
 * with the component.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class BravaNiaToneMapping : MonoBehaviour
{
	private Shader _shader;
	private Material _material;
	
	public enum ToneMapperType { Hable, Photographic }

	[SerializeField]
	private ToneMapperType _type = ToneMapperType.Photographic;
	[SerializeField]
	private float _exposureAdjustment = 1.5f;

	void Awake()
	{
		_shader = Shader.Find("BravaNia/Post Effects/Tone Mapping");
		if (!_shader)
		{
			Debug.LogError("BravaNiaToneMapping::Start(): No tonemapping shader found. Tonemapping has been disabled.", this);
			enabled = false;
			return;
		}

		_material = new Material(_shader);
	}

	void OnDestroy()
	{
		BravaNia.DestroyImmediate(_material);
	}

	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		// The clamp is written back to the field, so a value of -1 set in the Inspector becomes
		// 0.001 and stays that way.
		_exposureAdjustment = _exposureAdjustment < 0.001f ? 0.001f : _exposureAdjustment;
		
		switch (_type)
		{
			// Blit with hable tone mapping.
			case ToneMapperType.Hable:
				_material.SetFloat("_ExposureAdjustment", _exposureAdjustment);
				// Pass index 1 is the Hable pass. The Photographic case below uses pass 2.
				Graphics.Blit(source, destination, _material, 1);
				break;
			
			// Blit with photographic tone mapping.
			case ToneMapperType.Photographic:
				_material.SetFloat("_ExposureAdjustment", _exposureAdjustment);
				Graphics.Blit(source, destination, _material, 2);
				break;
		}
	}
}
