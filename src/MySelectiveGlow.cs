/*
 * Image effect for a camera that makes selected objects glow. Before each render, OnPreRender
 * takes a temporary texture one eighth the camera's size, and RenderTrack draws only the GlowTrack
 * and Trigger layers into it through a hidden copy of the camera with a replacement shader.
 * OnRenderImage then blurs that texture with paired passes of the Custom/FastBloom material,
 * composites it over the frame with pass 0, and releases it. Start disables the component when
 * there is no camera, no image effect support or no supported bloom shader. OnDisable frees the
 * material, any held texture and the hidden camera.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class MySelectiveGlow : MonoBehaviour
{
	public enum Resolution {
		Low = 0,
		High = 1,
	}
	
	public enum BlurType {
		Standard = 0,
		Sgx = 1,
	}
	
	public Color colorThresholdHigh1;
	public Color colorThresholdLow1;
	public Color colorThresholdHigh2;
	public Color colorThresholdLow2;

	[Range(0.0f, 64.0f)]
	public float intensity = 0.75f;

	[Range(0.25f, 5.5f)]
	public float blurSize = 1.0f;
	[Range(1, 4)]
	public int blurIterations = 1;

	// Private
	private Shader fastBloomShader = null;
	private Material fastBloomMaterial = null;
	private Shader renderGlowShader = null;
	private GameObject shaderCamera = null;
	private Camera shaderCameraPointer = null;
	private Camera thisCamera = null;
	private RenderTexture glowTexture = null;
	private int textureWidth = 0;
	private int textureHeight = 0;
	
	
	/// <summary>
	/// Creates the bloom material on first use and reuses it afterwards; DontSave keeps it out of
	/// saved scenes.
	/// </summary>
	private Material getFastBloomMaterial() {
		if (fastBloomMaterial == null) {
			fastBloomShader = Shader.Find("Custom/FastBloom");
			fastBloomMaterial = new Material(fastBloomShader);
			fastBloomMaterial.hideFlags = HideFlags.DontSave;
		}
		return fastBloomMaterial;	
	}
	
	void OnDisable() {
		if (fastBloomMaterial)
			DestroyImmediate(fastBloomMaterial);

		// The glow texture comes from the temporary pool, so it is returned there instead of being
		// destroyed.
		if (glowTexture != null) {
			RenderTexture.ReleaseTemporary(glowTexture);
			glowTexture = null;
		}

		DestroyImmediate(shaderCamera);
	}
	
	void Start() {
		
		// Cache current camera
		thisCamera = GetComponent<Camera>();
		
		if (thisCamera == null) {
			enabled = false;
			Debug.LogWarning("A camera component must be assigned to the GameObject when Selective Glow component is used.");
			return;
		}
		
		
		if (renderGlowShader == null) {
			renderGlowShader = Shader.Find("Hidden/Render Selective Glow");
		}
		
		if (!SystemInfo.supportsImageEffects) {
			enabled = false;
			Debug.LogWarning("Image Effects are not supported");
			return;
		}
		
		if (!getFastBloomMaterial().shader.isSupported) {
			enabled = false;
			Debug.LogWarning("Blur shader can't run on the users graphics card");			
			return;
		}

	}
	
	void RenderTrack() {
		
		// The hidden camera is created once and kept disabled, so it renders only when
		// RenderWithShader is called.
		if (!shaderCamera) {
			shaderCamera = new GameObject("ShaderCamera", typeof(Camera));
			shaderCamera.GetComponent<Camera>().enabled = false;
			shaderCamera.hideFlags = HideFlags.HideAndDontSave;
			shaderCamera.GetComponent<Camera>().rect = GetComponent<Camera>().rect;
		}

		if (shaderCameraPointer == null) {
			shaderCameraPointer = shaderCamera.GetComponent<Camera>();
		}
		
		// CopyFrom matches the main camera's position and projection each frame; the following
		// lines override viewport, clear colour, target and culling so only glow layers land on
		// transparent black.
		shaderCameraPointer.CopyFrom(thisCamera);
		shaderCameraPointer.rect = new Rect(0,0,1,1);
		shaderCameraPointer.backgroundColor = new Color(0,0,0,0);
		shaderCameraPointer.clearFlags = CameraClearFlags.SolidColor;
		
		shaderCameraPointer.targetTexture = glowTexture;
		shaderCameraPointer.renderingPath = RenderingPath.VertexLit;
		
		// Combines the two named layers into one bit mask, e.g. layers 8 and 9 would give 256 |
		// 512 = 768.
		shaderCameraPointer.cullingMask = 1 << LayerMask.NameToLayer("GlowTrack") | 1 << LayerMask.NameToLayer("Trigger");
		// Objects whose RenderType tag has no matching subshader in the replacement shader are not
		// drawn.
		shaderCameraPointer.RenderWithShader(renderGlowShader, "RenderType");
	}
	
	
	void OnPreRender()
	{
		if (thisCamera == null) {
			return;
		}
		// The glow buffer is one eighth of the camera size by integer division, e.g. 1334x750
		// gives 166x93.
		int mul = 8;
    	textureWidth = thisCamera.pixelWidth/mul;
		textureHeight = thisCamera.pixelHeight/mul;
       
		// Releases any texture still held from a frame where OnRenderImage did not release it,
		// before taking a new one.
		if (glowTexture != null) {
			RenderTexture.ReleaseTemporary(glowTexture);
			glowTexture = null;
		}
		
		glowTexture = RenderTexture.GetTemporary (textureWidth, textureHeight, 0, RenderTextureFormat.Default);
	
	    glowTexture.filterMode = FilterMode.Bilinear;

	    RenderTrack();
	}
	
		
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		float widthMod = 0.5f;
		int pass = 0;
		
	     // Zero width means OnPreRender never sized a buffer, so the frame is copied unchanged.
	     if (textureWidth > 0) {
	       	for (int i = 0; i < blurIterations; i++)  {
				// Offset grows by one per iteration, is scaled by source width relative to 1334
				// and clamped to 1..2.5; e.g. blurSize 1 on a 1334-wide source gives 0.5 raised to
				// 1, then 1.5.
				float iterationOffs = ( (blurSize * widthMod) + (i*1f));
				iterationOffs = Mathf.Max(1f, Mathf.Min(2.5f, iterationOffs * (source.width / 1334f)));
	       		getFastBloomMaterial ().SetVector ("_Parameter", new Vector2 (iterationOffs, 0));
	       		RenderTexture blurring = RenderTexture.GetTemporary(textureWidth, textureHeight, 0, source.format);
	       		blurring.filterMode = FilterMode.Bilinear;
	       		// Passes 2 and 3 run one after the other; each input is released as soon as it is
	       		// consumed, and blurring2 becomes the new glowTexture.
	       		Graphics.Blit(glowTexture, blurring, getFastBloomMaterial() , 2 + pass);
	       		RenderTexture.ReleaseTemporary (glowTexture);
	       		
	       		RenderTexture blurring2 = RenderTexture.GetTemporary(textureWidth, textureHeight, 0, source.format);
	       		blurring2.filterMode = FilterMode.Bilinear;
	       		Graphics.Blit(blurring, blurring2, getFastBloomMaterial () , 3 + pass);
	       		RenderTexture.ReleaseTemporary(blurring);
	       		glowTexture = blurring2;

			}
	    
		   // Pass 0 composites the blurred glow, bound as _Bloom, over the source frame.
		   getFastBloomMaterial ().SetTexture ("_Bloom", glowTexture);
	       Graphics.Blit (source, destination, getFastBloomMaterial (), 0);
	    
	    } else {	       
	       Graphics.Blit (source, destination);
	    }
	    // Releasing here keeps each frame's glow texture alive only from OnPreRender to the end of
	    // this method.
	    if (glowTexture != null) {
	    	RenderTexture.ReleaseTemporary(glowTexture);
	    	glowTexture = null;
	    }
	}   
}
