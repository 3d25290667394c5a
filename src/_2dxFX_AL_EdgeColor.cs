/*
 * Gives a SpriteRenderer or UI Image a material that uses the "2DxFX/AL/EdgeColor" shader, and
 * writes this component's alpha, color, shadow and blend settings into it. OnEnable chooses the
 * material: ForceMaterial if one is set (its shader is switched to the effect shader), otherwise a
 * newly built tempMaterial. Update compares the public settings with the W-prefixed copies from
 * the last pass. It rewrites material properties only when a setting changed or when OnEnable or
 * OnValidate raised Upc. OnDisable, and OnDestroy in edit mode, put back a material built from
 * "Sprites/Default".
 */
using UnityEngine;
[System.Serializable]
[ExecuteInEditMode]
[AddComponentMenu("2DxFX/Advanced Lightning/EdgeColor")]

public class _2dxFX_AL_EdgeColor : MonoBehaviour {

	/// <summary>
	/// Owned by this component and destroyed with DestroyImmediate before every rebuild, so
	/// repeated enables or ForceMaterial switches leave no stray material behind.
	/// </summary>
	private Material tempMaterial;
	/// <summary>
	/// Built once in OnEnable and reused as the material restored on disable and editor destroy.
	/// </summary>
	private Material defaultMaterial;
	
	/// <summary>
	/// Its shader is overwritten with the effect shader, so anything else sharing this material
	/// object is changed too.
	/// </summary>
	[HideInInspector] public Material ForceMaterial;
	[HideInInspector] public bool ActiveChange = true;
	[HideInInspector] public bool AddShadow = true;
	[HideInInspector] public bool ReceivedShadow;
	[HideInInspector] public int BlendMode;
	/// <summary>
	/// 1 while ForceMaterial is applied, 0 while tempMaterial is. Update reads it to notice
	/// ForceMaterial being set or cleared between passes.
	/// </summary>
	[HideInInspector] public int ShaderChange;
	string shader = "2DxFX/AL/EdgeColor";
	
	//Variavel Principal
	[HideInInspector] [Range (0,1)] public float _Alpha = 1.0f;
	[HideInInspector] public Color _Color = new Color(0.0f,1.0f,1.0f,1.0f);	
	/// <summary>
	/// Dirty flag. It starts true, so the first Update always writes the material.
	/// </summary>
	bool Upc = true;
	
	/// <summary>
	/// Cached in Awake and fetched again wherever it is still null, covering an Image added after
	/// Awake.
	/// </summary>
	UnityEngine.UI.Image CanvasImage;
	
	/// <summary>
	/// Values seen on the previous Update, compared against the public fields to detect changes.
	/// </summary>
	bool WAddShadow;
	bool WReceivedShadow;
	int WBlendMode;
	float W_Alpha;
	Color W_Color;
	
	void Awake() {
		if(gameObject.GetComponent<UnityEngine.UI.Image>() != null){
			CanvasImage = gameObject.GetComponent<UnityEngine.UI.Image>();
		}	
	}
	
	void Start ()
	{
		// Starting at 0 means a ForceMaterial already present is assigned again on the first dirty
		// pass.
		ShaderChange = 0;
	}

	public void CallUpdate()
	{
		// Runs the same change check and apply pass on demand, outside the frame loop.
		Update();
	}
	
	void OnValidate()
	{
		// Inspector edits only mark the component dirty; the next Update applies them.
		Upc = true;
	}
	void Update()
	{
		if(AddShadow != WAddShadow) {Upc = true;}
		if(ReceivedShadow != WReceivedShadow) {Upc = true;}
		if(BlendMode != WBlendMode) {Upc = true;}
		if(_Alpha != W_Alpha) {Upc = true;}
		if(_Color != W_Color) {Upc = true;}
		
		// The snapshot is taken before the early return, so each change triggers exactly one apply
		// pass.
		WAddShadow = AddShadow;
		WReceivedShadow = ReceivedShadow;
		WBlendMode = BlendMode;
		W_Alpha = _Alpha;
		W_Color = _Color;
		
		if(!Upc) return;
		Upc = false;
		
		if(gameObject.GetComponent<UnityEngine.UI.Image>() != null && CanvasImage == null){
			CanvasImage = gameObject.GetComponent<UnityEngine.UI.Image>();
		}

		// Switch to the forced material: the temporary one is destroyed, ForceMaterial is
		// assigned, and its shader is set to the effect shader.
		if(ShaderChange == 0 && ForceMaterial != null) {
			ShaderChange = 1;
			if(tempMaterial != null) DestroyImmediate(tempMaterial);
			
			if(gameObject.GetComponent<SpriteRenderer>() != null){
				GetComponent<Renderer>().sharedMaterial = ForceMaterial;
			}else if(gameObject.GetComponent<UnityEngine.UI.Image>() != null){
				CanvasImage.material = ForceMaterial;
			}
			
			ForceMaterial.hideFlags = HideFlags.None;
			ForceMaterial.shader = Shader.Find(shader);
		}
		// ForceMaterial was cleared after being used, so a fresh tempMaterial replaces it and the
		// flag goes back to 0.
		if(ForceMaterial == null && ShaderChange == 1) {
			if(tempMaterial != null) DestroyImmediate(tempMaterial);
			tempMaterial = new Material(Shader.Find(shader));
			tempMaterial.hideFlags = HideFlags.None;
			
			if(gameObject.GetComponent<SpriteRenderer>() != null){
				GetComponent<Renderer>().sharedMaterial = tempMaterial;
			}else if(gameObject.GetComponent<UnityEngine.UI.Image>() != null){
				CanvasImage.material = tempMaterial;
			}
			
			ShaderChange = 0;
		}
		
		// With ActiveChange false, the material is still swapped above but no properties are
		// written. OnEnable sets it true whenever there is no ForceMaterial.
		if(ActiveChange) {	
			if(gameObject.GetComponent<SpriteRenderer>() != null){
				// The shader receives the inverse: _Alpha 1 sends 0, and _Alpha 0.25 sends 0.75.
				GetComponent<Renderer>().sharedMaterial.SetFloat("_Alpha", 1.0f - _Alpha);
				
				// Shadows are cast only when both the _2DxFX.ActiveShadow flag and AddShadow are
				// true. Receiving shadows also moves the material to queue 2450 with _Z 1; every
				// other case uses queue 3000 with _Z 0.
				if(_2DxFX.ActiveShadow && AddShadow) {
					GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
					if(ReceivedShadow) {
						GetComponent<Renderer>().receiveShadows = true;
						GetComponent<Renderer>().sharedMaterial.renderQueue = 2450;
						GetComponent<Renderer>().sharedMaterial.SetInt("_Z", 1);
					}else {
						GetComponent<Renderer>().receiveShadows = false;
						GetComponent<Renderer>().sharedMaterial.renderQueue = 3000;
						GetComponent<Renderer>().sharedMaterial.SetInt("_Z", 0);
					}
				}else{
					GetComponent<Renderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
					GetComponent<Renderer>().receiveShadows = false;
					GetComponent<Renderer>().sharedMaterial.renderQueue = 3000;
					GetComponent<Renderer>().sharedMaterial.SetInt("_Z", 0);
				}
				
				// BlendMode values 0 to 8 each pick an operation and source/destination factors;
				// for example 1 gives Add with One and One. Any other value writes none of the
				// three, leaving whatever blend the material already had.
				if (BlendMode == 0) {
					GetComponent<Renderer>().sharedMaterial.SetInt("_BlendOp", (int)(UnityEngine.Rendering.BlendOp.Add));
					GetComponent<Renderer>().sharedMaterial.SetInt("_SrcBlend", (int)(UnityEngine.Rendering.BlendMode.One));
					GetComponent<Renderer>().sharedMaterial.SetInt("_DstBlend", (int)(UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha));
				}
				if (BlendMode == 1) {
					GetComponent<Renderer>().sharedMaterial.SetInt("_BlendOp", (int)(UnityEngine.Rendering.BlendOp.Add));
					GetComponent<Renderer>().sharedMaterial.SetInt("_SrcBlend", (int)(UnityEngine.Rendering.BlendMode.One));
					GetComponent<Renderer>().sharedMaterial.SetInt("_DstBlend", (int)(UnityEngine.Rendering.BlendMode.One));
				}
				if (BlendMode == 2) {
					GetComponent<Renderer>().sharedMaterial.SetInt("_BlendOp", (int)(UnityEngine.Rendering.BlendOp.ReverseSubtract));
					GetComponent<Renderer>().sharedMaterial.SetInt("_SrcBlend", (int)(UnityEngine.Rendering.BlendMode.One));
					GetComponent<Renderer>().sharedMaterial.SetInt("_DstBlend", (int)(UnityEngine.Rendering.BlendMode.DstColor));
				}
				if (BlendMode == 3) {
					GetComponent<Renderer>().sharedMaterial.SetInt("_BlendOp", (int)(UnityEngine.Rendering.BlendOp.Max));
					GetComponent<Renderer>().sharedMaterial.SetInt("_SrcBlend", (int)(UnityEngine.Rendering.BlendMode.One));
					GetComponent<Renderer>().sharedMaterial.SetInt("_DstBlend", (int)(UnityEngine.Rendering.BlendMode.One));
				}
				if (BlendMode == 4) {
					GetComponent<Renderer>().sharedMaterial.SetInt("_BlendOp", (int)(UnityEngine.Rendering.BlendOp.ReverseSubtract));
					GetComponent<Renderer>().sharedMaterial.SetInt("_SrcBlend", (int)(UnityEngine.Rendering.BlendMode.One));
					GetComponent<Renderer>().sharedMaterial.SetInt("_DstBlend", (int)(UnityEngine.Rendering.BlendMode.One));
				}
				if (BlendMode == 5) {
					GetComponent<Renderer>().sharedMaterial.SetInt("_BlendOp", (int)(UnityEngine.Rendering.BlendOp.Max));
					GetComponent<Renderer>().sharedMaterial.SetInt("_SrcBlend", (int)(UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha));
					GetComponent<Renderer>().sharedMaterial.SetInt("_DstBlend", (int)(UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha));
				}
				if (BlendMode == 6) {
					GetComponent<Renderer>().sharedMaterial.SetInt("_BlendOp", (int)(UnityEngine.Rendering.BlendOp.Add));
					GetComponent<Renderer>().sharedMaterial.SetInt("_SrcBlend", (int)(UnityEngine.Rendering.BlendMode.DstColor));
					GetComponent<Renderer>().sharedMaterial.SetInt("_DstBlend", (int)(UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha));
				}
				if (BlendMode == 7) {
					GetComponent<Renderer>().sharedMaterial.SetInt("_BlendOp", (int)(UnityEngine.Rendering.BlendOp.Add));
					GetComponent<Renderer>().sharedMaterial.SetInt("_SrcBlend", (int)(UnityEngine.Rendering.BlendMode.OneMinusDstColor));
					GetComponent<Renderer>().sharedMaterial.SetInt("_DstBlend", (int)(UnityEngine.Rendering.BlendMode.One));
				}
				if (BlendMode == 8) {
					GetComponent<Renderer>().sharedMaterial.SetInt("_BlendOp", (int)(UnityEngine.Rendering.BlendOp.ReverseSubtract));
					GetComponent<Renderer>().sharedMaterial.SetInt("_SrcBlend", (int)(UnityEngine.Rendering.BlendMode.DstAlpha));
					GetComponent<Renderer>().sharedMaterial.SetInt("_DstBlend", (int)(UnityEngine.Rendering.BlendMode.DstColor));
				}
				
				// The edge color is written on every apply pass, after the blend setup.
				GetComponent<Renderer>().sharedMaterial.SetColor("_ColorX", _Color);
			}else if(gameObject.GetComponent<UnityEngine.UI.Image>() != null){
				CanvasImage.material.SetFloat("_Alpha", 1.0f - _Alpha);
				CanvasImage.material.SetColor("_ColorX", _Color);
			}
		}
	}
	
	void OnDestroy()
	{
		if(gameObject.GetComponent<UnityEngine.UI.Image>() != null && CanvasImage == null){
			CanvasImage = gameObject.GetComponent<UnityEngine.UI.Image>();
		}
		// Material cleanup here runs only in the editor outside play mode.
		if(!Application.isPlaying && Application.isEditor)
		{
			if(tempMaterial != null) DestroyImmediate(tempMaterial);
			// The default material is restored only while the object itself is active and OnEnable
			// has built it.
			if(gameObject.activeSelf && defaultMaterial != null)
			{
				if(gameObject.GetComponent<SpriteRenderer>() != null){
					GetComponent<Renderer>().sharedMaterial = defaultMaterial;
					GetComponent<Renderer>().sharedMaterial.hideFlags = HideFlags.None;
				}else if(gameObject.GetComponent<UnityEngine.UI.Image>() != null){
					CanvasImage.material = defaultMaterial;
					CanvasImage.material.hideFlags = HideFlags.None;
				}
				
			}
		}
	}
	
	void OnDisable()
	{
		if(gameObject.GetComponent<UnityEngine.UI.Image>() != null && CanvasImage == null){
			CanvasImage = gameObject.GetComponent<UnityEngine.UI.Image>();
		}
		// Unlike OnDestroy, this restore runs in play mode too, but tempMaterial is kept for the
		// next enable.
		if(gameObject.activeSelf && defaultMaterial != null)
		{
			if(gameObject.GetComponent<SpriteRenderer>() != null){
				GetComponent<Renderer>().sharedMaterial = defaultMaterial;
				GetComponent<Renderer>().sharedMaterial.hideFlags = HideFlags.None;
			}else if(gameObject.GetComponent<UnityEngine.UI.Image>() != null){
				CanvasImage.material = defaultMaterial;
				CanvasImage.material.hideFlags = HideFlags.None;
			}
		}
	}
	
	void OnEnable()
	{
		// Forces the next Update to apply every setting, even if none changed while disabled.
		Upc = true;
		
		if(gameObject.GetComponent<UnityEngine.UI.Image>() != null && CanvasImage == null){
			CanvasImage = gameObject.GetComponent<UnityEngine.UI.Image>();
		}
		
		// Created only once and kept across disable and enable cycles.
		if(defaultMaterial == null) {
			defaultMaterial = new Material(Shader.Find("Sprites/Default"));
		}
		
		// Without a forced material, any old tempMaterial is destroyed and a new one is built and
		// assigned.
		if(ForceMaterial == null) {
			ActiveChange = true;
			
			if(tempMaterial != null) DestroyImmediate(tempMaterial);
			tempMaterial = new Material(Shader.Find(shader));
			tempMaterial.hideFlags = HideFlags.None;
			
			if(gameObject.GetComponent<SpriteRenderer>() != null){
				GetComponent<Renderer>().sharedMaterial = tempMaterial;
			}else if(gameObject.GetComponent<UnityEngine.UI.Image>() != null){
				CanvasImage.material = tempMaterial;
			}
			
		}else {
			// The forced material is reused, with its shader replaced and hide flags cleared
			// before assignment.
			ForceMaterial.shader = Shader.Find(shader);
			ForceMaterial.hideFlags = HideFlags.None;
			
			if(gameObject.GetComponent<SpriteRenderer>() != null){
				GetComponent<Renderer>().sharedMaterial = ForceMaterial;		
			}else if(gameObject.GetComponent<UnityEngine.UI.Image>() != null){
				CanvasImage.material = ForceMaterial;
			}
			
		}
	}
	
}
