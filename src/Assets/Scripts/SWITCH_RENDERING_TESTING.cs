/*
 * Touch-driven rendering test. OnTap cycles the requested shadow on/off, blur level, lightmap size
 * and camera by taps on screen regions. Update calls SetupObjects every frame, which compares each
 * requested value with its Current copy and reapplies only the groups that changed. The Current
 * fields start at -1, so the first call applies everything. Turning shadows on clears
 * CurrentRenderTexture, which makes the render-texture block run again in the same call and
 * re-upload the UV offsets and texture.
 */
using UnityEngine;

public class SWITCH_RENDERING_TESTING : MonoBehaviour
{
	public TextMesh TM_LightmapToggle=null;
	public TextMesh TM_LightmapBlurToggle=null;
	public TextMesh TM_LightmapSize=null;
	public TextMesh TM_CharacterMaterial=null;
	public TextMesh TM_CameraSelection=null;
	public Camera[] ShadowRenderers = null;
	public GameObject ShadowFloor = null;
	public GameObject CharacterRoot = null;
	public GameObject LightCasters = null;
	public GameObject HUDRoot = null;
	public Camera[] ViewCameras = null;
	/// <summary>
	/// Indexed by RenderTexture. The same index picks the ShadowRenderers camera, and that array is
	/// accessed up to index 3, so it needs four entries.
	/// </summary>
	int[] m_RenderTextureSizes = new int[] {256,512,1024,2048};
	
	/// <summary>
	/// Requested settings, changed by OnTap; the public Current fields below hold what has been
	/// applied.
	/// </summary>
	int ShadowSetup = 1;
	int BlurSetup = 0;
	int MaterialSetup = 2;
	int RenderTexture = 1;
	int CameraSelection = 0;

	public int CurrentShadowSetup=-1;
	public int CurrentBlurSetup=-1;
	public int CurrentMaterialSetup=-1;
	public int CurrentRenderTexture=-1;
	public int CurrentCameraSelection=-1;
	
	void Start ()
	{
		SetupObjects();
		TOUCHINPUT.RegisterTapCallback(OnTap);
	}
	void Update ()
	{
		SetupObjects();
	}
	
	void SetupObjects()
	{
		if (CurrentShadowSetup != ShadowSetup ||
			CurrentBlurSetup != BlurSetup)
		{
			CurrentShadowSetup= ShadowSetup;
			CurrentBlurSetup= BlurSetup;
			
			foreach (Renderer cur in CharacterRoot.GetComponentsInChildren<Renderer>())
			{
				if (cur.gameObject.tag=="ShadowObject")
				{
					// Only renderers tagged ShadowObject under CharacterRoot follow the shadow
					// toggle.
					cur.enabled = CurrentShadowSetup==1;	
				}
			}
			if (CurrentShadowSetup == 1)
			{
				CurrentRenderTexture=-1;
				// Floor material index: 0 is used with shadows off, and 1 to 3 follow blur levels
				// 0 to 2.
				ShadowFloor.GetComponent<MATERIAL_OPTION>().SetOption(CurrentBlurSetup+1);
			}
			else
			{
				ShadowRenderers[0].enabled=false;
				ShadowRenderers[1].enabled=false;
				ShadowRenderers[2].enabled=false;
				ShadowRenderers[3].enabled=false;
				
				ShadowFloor.GetComponent<MATERIAL_OPTION>().SetOption(0);
			}
			LightCasters.SetActiveRecursively(CurrentShadowSetup==1);
			ShadowFloor.GetComponent<GENERATELMUVS>().IsDynamic = CurrentShadowSetup == 1;
			
			TM_LightmapToggle.text = CurrentShadowSetup == 1 ? "ON" : "OFF";

			switch ( CurrentBlurSetup)
			{
			case 0: TM_LightmapBlurToggle.text = "OFF"; break;
			case 1: TM_LightmapBlurToggle.text = "4 samples"; break;
			case 2: TM_LightmapBlurToggle.text = "8 samples"; break;
			}
		}
		if (CurrentMaterialSetup != MaterialSetup)
		{
			CurrentMaterialSetup= MaterialSetup;
			foreach (MATERIAL_OPTION cur in CharacterRoot.GetComponentsInChildren<MATERIAL_OPTION>())
			{
				cur.SetOption(CurrentMaterialSetup);
			}
			switch ( CurrentMaterialSetup)
			{
			case 0: TM_CharacterMaterial.text = "Unlit"; break;
			case 1: TM_CharacterMaterial.text = "Diffuse"; break;
			case 2: TM_CharacterMaterial.text = "BumpDiffuse"; break;
			case 3: TM_CharacterMaterial.text = "BumpSpecular"; break;
			}

		}
		if (CurrentRenderTexture != RenderTexture)
		{
			CurrentRenderTexture = RenderTexture;
			int size = m_RenderTextureSizes[RenderTexture];
			float UVOffsets;
			float UVOffsets2;
			float UVOffsets3;
			float UVOffsets4;
		
			ShadowRenderers[0].enabled=false;
			ShadowRenderers[1].enabled=false;
			ShadowRenderers[2].enabled=false;
			ShadowRenderers[3].enabled=false;

			// Exactly one shadow camera stays on, the one matching the chosen size, and it becomes
			// the floor's Caster.
			ShadowRenderers[CurrentRenderTexture].enabled=true;
			ShadowFloor.GetComponent<GENERATELMUVS>().Caster=ShadowRenderers[CurrentRenderTexture];
			TM_LightmapSize.text = size.ToString()+"x"+size.ToString();

			if (CurrentShadowSetup==1)
			{
				// Offsets shrink as the texture grows. For example, size 512 gives InvScale ≈
				// 0.00195 and UVOffsets ≈ 0.00053.
				float InvScale = 1.0f / size;
				UVOffsets = 0.271f * InvScale;
				UVOffsets2 = 0.653f * InvScale;
				UVOffsets3 = 0.574f * InvScale;
				UVOffsets4 = 1.386f * InvScale;
			
				// Written to the shared material, so every renderer using that material receives
				// these offsets.
				ShadowFloor.renderer.sharedMaterial.SetVector( "_UVOffsets1", new Vector4( UVOffsets, UVOffsets2,  UVOffsets2,  -UVOffsets ) );
				ShadowFloor.renderer.sharedMaterial.SetVector( "_UVOffsets2", new Vector4( -UVOffsets, -UVOffsets2, -UVOffsets2,  UVOffsets ) );
				ShadowFloor.renderer.sharedMaterial.SetVector( "_UVOffsets3", new Vector4( UVOffsets4, UVOffsets3, UVOffsets3,  -UVOffsets4 ) );
				ShadowFloor.renderer.sharedMaterial.SetVector( "_UVOffsets4", new Vector4( -UVOffsets4, -UVOffsets3, -UVOffsets3,  UVOffsets4 ) );
				ShadowFloor.renderer.sharedMaterial.SetTexture( "_IllumTex", ShadowRenderers[CurrentRenderTexture].targetTexture );
			}
		}
		if (CurrentCameraSelection!=CameraSelection)
		{
			CurrentCameraSelection=CameraSelection;
			
			ViewCameras[0].enabled=false;
			ViewCameras[1].enabled=false;
			ViewCameras[2].enabled=false;
			ViewCameras[CurrentCameraSelection].enabled=true;
			
			// Only the selected camera keeps the MainCamera tag.
			ViewCameras[0].tag="Untagged";
			ViewCameras[1].tag="Untagged";
			ViewCameras[2].tag="Untagged";
			ViewCameras[CurrentCameraSelection].tag="MainCamera";
			
			// The HUD is reparented to the active camera and reset to its local origin, so it
			// moves with whichever view is shown.
			HUDRoot.transform.parent = ViewCameras[CurrentCameraSelection].transform;
			HUDRoot.transform.localScale = Vector3.one;
			HUDRoot.transform.localRotation = Quaternion.identity;
			HUDRoot.transform.localPosition = Vector3.zero;
			
			switch ( CurrentCameraSelection)
			{
			case 0: TM_CameraSelection.text = "Overview"; break;
			case 1: TM_CameraSelection.text = "Characters"; break;
			case 2: TM_CameraSelection.text = "Closeup"; break;
			}
		}
		
	}
	
	
	void OnTap( Vector2 pos)
	{
		// Regions use normalized coordinates. With x < 0.2: y > 0.8 toggles shadows, y within 0.2
		// of 0.5 cycles blur, and y < 0.2 cycles lightmap size. With x > 0.8 and y > 0.8, the tap
		// cycles the camera.
		float XNorm = pos.x / Screen.width;
		float YNorm = pos.y / Screen.height;
		
		if ( YNorm>0.8f && XNorm<0.2f )
		{
			ShadowSetup = ( ShadowSetup + 1 ) % 2;
		}
		if ( Mathf.Abs(YNorm-0.5f)<0.2f && XNorm<0.2f )
		{
			BlurSetup = ( BlurSetup + 1 ) % 3;
		}
		if ( YNorm < 0.2f && XNorm<0.2f )
		{
			 RenderTexture = ( RenderTexture + 1 )  % m_RenderTextureSizes.Length;
		}

		if ( YNorm > 0.8f && XNorm>0.8f )
		{
			CameraSelection = ( CameraSelection + 1 )  % 3; 
		}
	}
}
