/*
 * Moves a camera that is a child of a pivot transform (targetNode, its parent): the pivot follows
 * a reference node plus an offset, and the camera sits at a negative local Z distance from it.
 * FixedUpdate calls updateCamera, which first reapplies mode parameters through
 * changeParameterByCameraMode and then damps the pivot and blends the camera's local position and
 * rotation. LateUpdate then adds shake and, outside the lobby, pins pivot height. Most tuning
 * values are static, so every instance shares them. The coroutines startOnDamageCameraView and
 * startBossCutscene override these values and then return mode to SideScroll, while the Xceed
 * background swaps the culling mask and UI groups until a clear restores them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("BlastBreaker/Camera/Control")]
public class CameraControl : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so the last instance to wake wins; visibleInViewport reads it.
	/// </summary>
	public static CameraControl main;

	public Camera thisCamera;

	/// <summary>
	/// When set, updateCamera copies the reference node's X and Z into referencePos each step; the
	/// next flag does the same for Y.
	/// </summary>
	public bool referenceNodeHorizontalPos = true;
	public bool referenceNodeVerticalPos = true;

	public bool followTargetEnabled = true;

	/// <summary>
	/// Cast to int to index the *_Set arrays below, so member order must match their entries.
	/// </summary>
	public enum modes
	{
		SideScroll,
		ComboCutscene,
		BossCutscene
	};
	public modes mode;
	/// <summary>
	/// Built in Start from every layer except "Nav" and "GUI", and restored after Xceed and boss
	/// views narrow the mask.
	/// </summary>
	private static LayerMask defaultLayerMask;

	public Transform referenceNode;
	public static Transform targetNode;

	/// <summary>
	/// World point the pivot tracks before getCurrentTargetOffset is added.
	/// </summary>
	private static Vector3 referencePos = Vector3.zero;

	/// <summary>
	/// Interpolated by camera distance: at -8 the offset is Min, at -18 Max; at -14 InverseLerp
	/// gives 0.6, so y = 0.6 + 0.3 * 0.6 = 0.78.
	/// </summary>
	private static readonly Vector3 targetOffsetPosMin = new Vector3(0f, 0.6f, 0f);
	private static readonly Vector3 targetOffsetPosMax = new Vector3(0f, 0.9f, 0f);

	/// <summary>
	/// SmoothDamp velocity state for each axis; it persists across steps, so a reset here causes a
	/// jolt.
	/// </summary>
	public static Vector3 targetFollowVelocity = Vector3.zero;

	/// <summary>
	/// X and Z settle in 0.08 s, Y in 0.16 s, so vertical motion lags.
	/// </summary>
	private static float targetHorizontalFollowSmoothTime = 0.08f;
	private static float targetVerticalFollowSmoothTime = 0.16f;

	private bool shakeFieldRandomToggle;

	public static readonly float targetPitchOffset_Max = 15f;
	public static readonly float targetYawOffset_Max = 30f;

	private static Quaternion targetModeParam_Rotation_Current = Quaternion.identity;
	/// <summary>
	/// SideScroll pitches the pivot down 6 degrees; the cutscene entries are level.
	/// </summary>
	private static readonly Quaternion[] targetModeParam_Rotation_Set = new Quaternion[]
	{
		Quaternion.Euler(6f, 0f, 0f),
		Quaternion.Euler(0f, 0f, 0f),
		Quaternion.Euler(0f, 0f, 0f)
	};
	private static float targetModeParam_RolSpeed_Current = 12f;
	/// <summary>
	/// Multiplied by Time.deltaTime as the Slerp fraction, so SideScroll turns the pivot four times
	/// slower than the cutscenes.
	/// </summary>
	private static readonly float[] targetModeParam_RolSpeed_Set = new float[]
	{
		3f,
		12f,
		12f
	};
	
	private static float camModeParam_BlendSpeed_Current = 12f;
	private static readonly float[] camModeParam_BlendSpeed_Set = new float[]
	{
		12f,
		12f,
		12f
	};
	private static float camModeParam_RolSpeed_Current = 12f;
	private static readonly float[] camModeParam_RolSpeed_Set = new float[]
	{
		12f,
		12f,
		12f
	};

	/// <summary>
	/// Expected in 0..1; Mathf.Lerp clamps it, mapping 0 to -8 and 1 to -20.
	/// </summary>
	public static float camZoomRate = 1f;
	private static float camModeParam_Distance_Current = -14f;
	private static readonly float[] camModeParam_Distance_Set = new float[]
	{
		-14f,
		-14f,
		-14f
	};
	/// <summary>
	/// x holds the current SideScroll distance, y the nearest and z the farthest.
	/// </summary>
	public static Vector3 camModeParam_Distance_SideScroll_CurMinMax = new Vector3(-14f, -8f, -20f);
	private static Quaternion camModeParam_LocalRotation_Current = Quaternion.identity;

	private float resCurrentTargetOffset_DisRate;
	public float stageDisplayLimitDistanceFromCamera;
	public enum DisplayStageModes
	{
		Battle,
		Move
	}
	/// <summary>
	/// Battle eases the pivot's X offset from 1.8 down to 1, Move eases it from 1 up to 1.8; each
	/// restarts from its start time below.
	/// </summary>
	public DisplayStageModes stageDisplayMode = DisplayStageModes.Move;
	public static readonly float stageDisplayModeBattle_Delay = 0.24f;
	public static readonly float stageDisplayModeMove_Delay = 0.125f;
	public static readonly float stageDisplayModeMove_BlendTime = 0.96f;
	private float stageDisplayModeBattle_StartTime;
	private float stageDisplayModeMove_StartTime;

	public static Vector3 waypointOrthogonal_Direction = Vector3.zero;

	public Quaternion targetResultRotation = Quaternion.identity;

	public static Vector3 cameraBaseTargetAngle = Vector3.zero;
	public static Vector3 cameraResultTargetAngle = Vector3.zero;

	/// <summary>
	/// While true, the next updateCamera snaps to its targets instead of blending; it is cleared at
	/// the end of that call and set again after a boss cutscene.
	/// </summary>
	public bool firstBlend = true;
	
	private bool shakeEfxEnabled;
	private float shakePower = 1f;
	private float shakeDuration;
	private float shakeEfxEndTime;
	private bool shakeEfxRandomToggle = true;

	/// <summary>
	/// The strongest ShakeField in the list sets the shake each frame.
	/// </summary>
	private List<ShakeField> shakeFieldList = new List<ShakeField>();

	/// <summary>
	/// Compared with currentOnDamageCameraViewDuration during ComboCutscene to end the damage view.
	/// </summary>
	private static float OnDamageCameraView_StartTime = 0f;
	/// <summary>
	/// Overdrive and Xceed carry explicit values and are never used as array indexes.
	/// </summary>
	public enum OnDamageCameraViews
	{
		None,
		HitFocus,
		BirdView,
		Overdrive = 5,
		Xceed = 10
	}
	public static OnDamageCameraViews currentOnDamageCameraView = OnDamageCameraViews.None;
	private bool OnDamageCameraView_CustomView;
	private Vector3 OnDamageCameraView_Position = Vector3.zero;
	private Vector3 OnDamageCameraView_ResultTargetAngle = Vector3.zero;
	private float currentOnDamageCameraViewDuration = 1f;
	
	private bool deadViewEnabled;

	private Vector3 clampReferenceNodePosition = Vector3.zero;

	private Vector3 resultTargetPosition = Vector3.zero;
	private Vector3 desTargetPosition = Vector3.zero;

	private Vector3 cameraLocalPosition = Vector3.zero;
	private Vector3 resCurrentTargetOffset = Vector3.zero;

	private static LayerMask xceedLayerMask;
	public MeshRenderer xceedBG_Renderer;
	private bool xceedBG_Enabled;

	/// <summary>
	/// Requires a parent transform and a Camera on this object; the parent becomes the pivot in
	/// Start.
	/// </summary>
	private void Awake()
	{
		main = this;
		this.transform.parent.name = "_01_Camera";
		thisCamera = GetComponent<Camera>();
	}

	private void Start()
	{
		targetNode = this.transform.parent;

		// Inverts the two layer bits, so all other layers render.
		defaultLayerMask = ~((1 << LayerMask.NameToLayer("Nav")) | (1 << LayerMask.NameToLayer("GUI")));
		thisCamera.cullingMask = defaultLayerMask;

		if (referenceNode == null)
		{
			referencePos = targetNode.position;
		}
		else
		{
			referencePos = referenceNode.position;
		}

		// Positions the pivot before the first update using the Start-time distance, -14 unless a
		// static was changed earlier.
		targetNode.position = referencePos + VectorX.LerpV3(targetOffsetPosMin, targetOffsetPosMax, Mathf.InverseLerp(-8f, -18f, camModeParam_Distance_Current));
		targetNode.rotation = targetModeParam_Rotation_Set[0];
		targetModeParam_Rotation_Current = targetModeParam_Rotation_Set[0];
		targetModeParam_RolSpeed_Current = targetModeParam_RolSpeed_Set[0];
		
		thisCamera.fieldOfView = 12f;
		thisCamera.nearClipPlane = 1f;
		thisCamera.farClipPlane = 360f;

		followTargetEnabled = true;

		// firstBlend is still true here, so this call snaps everything into place.
		updateCamera();
	}

	/// <summary>
	/// Runs after FixedUpdate's positioning and offsets world position directly; the next
	/// updateCamera blends local position back toward cameraLocalPosition.
	/// </summary>
	private void LateUpdate()
	{
		// Boss cutscenes get no shake because startBossCutscene sets the local position itself.
		if (mode != modes.BossCutscene)
		{
			if (shakeEfxEnabled || shakeFieldList.Count > 0)
			{
				if (shakeFieldList.Count > 0)
				{
					float newShakePower = 0;

					for (int s = 0; s < shakeFieldList.Count; s++)
					{
						// A destroyed field compares equal to null; it is removed and the loop
						// stops, so fields after it add nothing this frame.
						if (shakeFieldList[s] != null)
						{
							float thisShakePower = shakeFieldList[s].getShakePower();

							newShakePower = Mathf.Max(newShakePower, thisShakePower);
						}
						else
						{
							shakeFieldList.RemoveAt(s);
							break;
						}
					}

					// Alternates sign each frame; a power of 0.2 gives +0.2, then -0.2.
					transform.position += (shakeFieldRandomToggle ? Vector3.up * newShakePower : Vector3.down * newShakePower);
					shakeFieldRandomToggle = !shakeFieldRandomToggle;
				}

				if (shakeEfxEnabled)
				{
					if (Time.time <= shakeEfxEndTime)
					{
						transform.position += new Vector3(0, shakeEfxRandomToggle ? shakePower : -shakePower, 0);
						shakeEfxRandomToggle = !shakeEfxRandomToggle;
					}
					else
					{
						shakeEfxEnabled = false;
					}
				}
			}
		}

		// Outside the lobby the pivot height is forced to 0.65 every frame, overriding the
		// vertical follow.
		if (!ClientManager.stayInLobby)
		{
			//Set Posion Y
			targetNode.position = new Vector3(targetNode.position.x, 0.65f, targetNode.position.z);

			//Set Exceed BG
			exceedBG_Update();
		}
	}

	private void FixedUpdate()
	{
		updateCamera();
	}

	/// <summary>
	/// Pivot follow is skipped in BossCutscene, where startBossCutscene moves the pivot, but camera
	/// distance and rotation blending still run.
	/// </summary>
	public void updateCamera()
	{
		changeParameterByCameraMode();

		if (followTargetEnabled && mode != modes.BossCutscene)
		{
			if (referenceNode != null)
			{
				if (ClientManager.stayInLobby)
				{
					// In the lobby the followed X is clamped to [-15, 15]; a node at x = 20 is
					// followed at 15.
					clampReferenceNodePosition = referenceNode.position;
					if (clampReferenceNodePosition.x < -15)
					{
						clampReferenceNodePosition.x = -15;
					}
					else if (clampReferenceNodePosition.x > 15)
					{
						clampReferenceNodePosition.x = 15;
					}
				}
				else
				{
					clampReferenceNodePosition = referenceNode.position;
				}

				if (referenceNodeHorizontalPos)
				{
					referencePos.x = clampReferenceNodePosition.x;
					referencePos.z = clampReferenceNodePosition.z;
				}

				if (referenceNodeVerticalPos)
				{
					referencePos.y = clampReferenceNodePosition.y;
				}
			}

			resultTargetPosition = targetNode.position;
			// Destination is the reference point plus the time- or distance-based offset.
			desTargetPosition = referencePos + getCurrentTargetOffset();

			//Horizontal
			if (firstBlend)
			{
				resultTargetPosition.x = desTargetPosition.x;
			}
			else
			{
				if (ClientManager.stayInLobby)
				{
					resultTargetPosition.x = Mathf.SmoothDamp(resultTargetPosition.x, desTargetPosition.x, ref targetFollowVelocity.x, targetHorizontalFollowSmoothTime);
				}
				else
				{
					resultTargetPosition.x = Mathf.SmoothDamp(resultTargetPosition.x, desTargetPosition.x, ref targetFollowVelocity.x, targetHorizontalFollowSmoothTime);
				}
			}

			//Vertical
			if (firstBlend)
			{
				resultTargetPosition.y = desTargetPosition.y;
			}
			else
			{
				resultTargetPosition.y = Mathf.SmoothDamp(resultTargetPosition.y, desTargetPosition.y, ref targetFollowVelocity.y, targetVerticalFollowSmoothTime);
			}

			//Horizontal
			if (firstBlend)
			{
				resultTargetPosition.z = desTargetPosition.z;
			}
			else
			{
				resultTargetPosition.z = Mathf.SmoothDamp(resultTargetPosition.z, desTargetPosition.z, ref targetFollowVelocity.z, targetHorizontalFollowSmoothTime);
			}

			// Writes the transform only when the value changed.
			if (targetNode.position != resultTargetPosition)
			{
				targetNode.position = resultTargetPosition;
			}

			//!==============================================================================================================================================Camera Rotation
			if (firstBlend)
			{
				targetNode.rotation = targetModeParam_Rotation_Current;
			}
			else
			{
				// The Slerp fraction is deltaTime times speed: with a 0.02 s step and SideScroll
				// speed 3, it moves 6% of the remaining angle.
				targetNode.rotation = Quaternion.Slerp(targetNode.rotation, targetModeParam_Rotation_Current, Time.deltaTime * targetModeParam_RolSpeed_Current);
			}
		}

		if (deadViewEnabled)
		{
			// The dead view holds a fixed distance of -16 whatever the mode.
			cameraLocalPosition.z = -16f;
		}
		else
		{
			//Camera Position - Z
			cameraLocalPosition.z = camModeParam_Distance_Current;

			if (mode == modes.ComboCutscene)
			{
				//OnDamageCameraView Clear
				if (Time.time - OnDamageCameraView_StartTime > currentOnDamageCameraViewDuration)
				{
					clearOnDamageCameraView();
				}
			}
		}

		//Camera Position
		if (transform.localPosition != cameraLocalPosition)
		{
			if (firstBlend)
			{
				transform.localPosition = cameraLocalPosition;
			}
			else
			{
				// The blend factor is SmoothStep of deltaTime times blend speed, for example 0.02
				// * 12 = 0.24 in SideScroll.
				transform.localPosition = VectorX.LerpV3(transform.localPosition, cameraLocalPosition, MathX.SmoothStep(0, 1, Time.deltaTime * camModeParam_BlendSpeed_Current));
			}
		}

		//Camera Rotation
		if (firstBlend)
		{
			transform.localRotation = camModeParam_LocalRotation_Current;
		}
		else
		{
			transform.localRotation = Quaternion.Slerp(transform.localRotation, camModeParam_LocalRotation_Current, Time.deltaTime * camModeParam_RolSpeed_Current);
		}

		firstBlend = false;
	}

	/// <summary>
	/// In the lobby the offset follows the camera's actual local Z, so it tracks the blend; in
	/// battle or move only the X component changes, eased over time.
	/// </summary>
	public Vector3 getCurrentTargetOffset()
	{
		if (ClientManager.stayInLobby)
		{
			resCurrentTargetOffset_DisRate = Mathf.InverseLerp(-8f, -18f, transform.localPosition.z);
			resCurrentTargetOffset = VectorX.LerpV3(targetOffsetPosMin, targetOffsetPosMax, resCurrentTargetOffset_DisRate);
		}
		else
		{
			if (stageDisplayMode == DisplayStageModes.Battle)
			{
				if(deadViewEnabled)
				{
					resCurrentTargetOffset.x = 0;
				}
				else
				{
					// Holds 1.8 for the first 0.24 s, eases toward 1 over the next 0.96 s, then
					// stays at 1.
					float stageDisplayModeBattle_Time = Time.time - stageDisplayModeBattle_StartTime;

					if (stageDisplayModeBattle_Time > stageDisplayModeBattle_Delay)
					{
						if (stageDisplayModeBattle_Time < stageDisplayModeMove_BlendTime + stageDisplayModeBattle_Delay)
						{
							resCurrentTargetOffset.x = MathX.SmoothStep(1.8f, 1, (stageDisplayModeBattle_Time - stageDisplayModeBattle_Delay) / stageDisplayModeMove_BlendTime);
						}
						else
						{
							resCurrentTargetOffset.x = 1f;
						}
					}
					else
					{
						resCurrentTargetOffset.x = 1.8f;
					}
				}

				resCurrentTargetOffset.y = 0.8f;
				resCurrentTargetOffset.z = 0f;
			}
			else
			{
				// Holds 1 for the first 0.125 s, eases to 1.8 over 0.96 s, then stays at 1.8.
				float stageDisplayModeMove_Time = Time.time - stageDisplayModeMove_StartTime;
				
				if (stageDisplayModeMove_Time > stageDisplayModeMove_Delay)
				{
					if (stageDisplayModeMove_Time < stageDisplayModeMove_BlendTime + stageDisplayModeMove_Delay)
					{
						resCurrentTargetOffset.x = MathX.SmoothStep(1f, 1.8f, (stageDisplayModeMove_Time - stageDisplayModeMove_Delay) / stageDisplayModeMove_BlendTime);
					}
					else
					{
						resCurrentTargetOffset.x = 1.8f;
					}
				}
				else
				{
					resCurrentTargetOffset.x = 1f;
				}

				resCurrentTargetOffset.y = 0.8f;
				resCurrentTargetOffset.z = 0f;
			}
		}

		return resCurrentTargetOffset;
	}

	/// <summary>
	/// Restamps the start time even when the mode is unchanged, which restarts the easing.
	/// </summary>
	public void changeStageParameter(DisplayStageModes newMode)
	{
		if (newMode == DisplayStageModes.Battle)
		{
			stageDisplayModeBattle_StartTime = Time.time;
		}
		else if (newMode == DisplayStageModes.Move)
		{
			stageDisplayModeMove_StartTime = Time.time;
		}

		stageDisplayMode = newMode;
	}

	/// <summary>
	/// Runs at the start of every updateCamera. In ComboCutscene it leaves distance, blend speed
	/// and pivot rotation alone, so the values set by startOnDamageCameraView hold until
	/// clearOnDamageCameraView.
	/// </summary>
	private void changeParameterByCameraMode()
	{
		if (mode == modes.SideScroll)
		{
			//Distance
			camModeParam_Distance_SideScroll_CurMinMax.x = Mathf.Lerp(camModeParam_Distance_SideScroll_CurMinMax.y, camModeParam_Distance_SideScroll_CurMinMax.z, camZoomRate);
			camModeParam_Distance_Current = camModeParam_Distance_SideScroll_CurMinMax.x;

			//Speed
			if (ClientManager.stayInLobby)
			{
				camModeParam_BlendSpeed_Current = camModeParam_BlendSpeed_Set[(int)modes.SideScroll];
			}
			else
			{
				camModeParam_BlendSpeed_Current = 8.4f;
			}
			camModeParam_LocalRotation_Current = Quaternion.identity;
			camModeParam_RolSpeed_Current = camModeParam_RolSpeed_Set[(int)modes.SideScroll];

			targetModeParam_Rotation_Current = targetModeParam_Rotation_Set[(int)modes.SideScroll];
			targetModeParam_RolSpeed_Current = targetModeParam_RolSpeed_Set[(int)modes.SideScroll];
		}
		else if (mode == modes.ComboCutscene)
		{
			camModeParam_LocalRotation_Current = Quaternion.identity;
			camModeParam_RolSpeed_Current = camModeParam_RolSpeed_Set[(int)modes.ComboCutscene];
		}
		else if (mode == modes.BossCutscene)
		{
		}
	}

	/// <summary>
	/// Replaces any running shake; LateUpdate checks only the end time.
	/// </summary>
	public void shakeEfxStart(float newShakePower, float newShakeDuration)
	{
		//Power
		shakePower = newShakePower;

		//Duration
		shakeDuration = newShakeDuration;

		//EndTime
		shakeEfxEndTime = Time.time + newShakeDuration;

		//Enabled
		shakeEfxEnabled = true;
	}

	private void shakeEfxUpdate()
	{
	}

	public void shakeFieldEnter(ShakeField enterShakeField)
	{
		shakeFieldList.Add(enterShakeField);
	}

	/// <summary>
	/// Matches by GameObject instance ID, so an object entered twice is removed in full, and
	/// destroyed entries are purged in the same pass.
	/// </summary>
	public void shakeFieldExit(ShakeField exitShakeField)
	{
		shakeFieldList.RemoveAll(sf => sf == null || sf.gameObject.GetInstanceID() == exitShakeField.gameObject.GetInstanceID());
	}

	/// <summary>
	/// Ignored during boss cutscenes. Each case sets the distance, speeds, rotation and camera X/Y
	/// offsets, then the view switches to ComboCutscene and its start time is stamped; updateCamera
	/// ends the view after the duration.
	/// </summary>
	public IEnumerator startOnDamageCameraView(OnDamageCameraViews viewMode, float duration)
	{
		if (mode != modes.BossCutscene)
		{
			currentOnDamageCameraView = viewMode;
			currentOnDamageCameraViewDuration = duration;

			//Start Cinema Efx
			switch (viewMode)
			{
				case OnDamageCameraViews.HitFocus:

					camModeParam_Distance_Current = -13;
					camModeParam_BlendSpeed_Current = 24;
					targetModeParam_RolSpeed_Current = targetModeParam_RolSpeed_Set[(int)modes.ComboCutscene];

					// Only X and Y matter here, because updateCamera overwrites Z with the current
					// distance.
					cameraLocalPosition = new Vector3(-0.64f, -0.18f, cameraLocalPosition.z);

					break;

				case OnDamageCameraViews.BirdView:

					camModeParam_Distance_Current = -17;
					camModeParam_BlendSpeed_Current = 24;

					targetModeParam_Rotation_Current = Quaternion.Euler(8, 0, 0);
					targetModeParam_RolSpeed_Current = targetModeParam_RolSpeed_Set[(int)modes.ComboCutscene];

					cameraLocalPosition = new Vector3(0, 0.2f, cameraLocalPosition.z);
					
					break;

				case OnDamageCameraViews.Overdrive:

					//Efx
					UIPlay.main.cutInOpen(UIPlay.cutInModes.Overdrive);

					//Distance
					camModeParam_Distance_Current = -14;
					camModeParam_BlendSpeed_Current = 48;

					targetModeParam_Rotation_Current = Quaternion.Euler(12, 16, 0);
					// Snaps the pivot rotation instead of letting the Slerp ease into it.
					targetNode.rotation = targetModeParam_Rotation_Current;
					targetModeParam_RolSpeed_Current = targetModeParam_RolSpeed_Set[(int)modes.ComboCutscene];

					cameraLocalPosition = new Vector3(-0.68f, -0.25f, cameraLocalPosition.z);

					break;

				case OnDamageCameraViews.Xceed:

					//Distance
					camModeParam_Distance_Current = -11f;
					camModeParam_BlendSpeed_Current = 48;

					targetModeParam_Rotation_Current = Quaternion.Euler(12, 16, 0);
					targetNode.rotation = targetModeParam_Rotation_Current;
					targetModeParam_RolSpeed_Current = targetModeParam_RolSpeed_Set[(int)modes.ComboCutscene];

					cameraLocalPosition = new Vector3(-1.2f, -0.1f, camModeParam_Distance_Current);
					transform.localPosition = cameraLocalPosition;

					//EndCase
					OnDamageCameraView_StartTime = Time.time;
					mode = modes.ComboCutscene;

					//Timer
					float timeStart = Time.realtimeSinceStartup;
					yield return new WaitForSeconds(0.1f);

					//Efx
					ChaDirector.main.actXceedStartEfx();

					Time.timeScale = 0;

					//ExceedBG
					exceedBG_Start();

					// Counted from timeStart, so the 0.1 s wait is part of the roughly 0.75 s of
					// real time.
					while (Time.realtimeSinceStartup - timeStart < 0.75f)
					{
						yield return new WaitForEndOfFrame();
					}

					UIPlay.main.cutInOpen(UIPlay.cutInModes.Xceed);

					camModeParam_Distance_Current = -17;
					cameraLocalPosition = new Vector3(0, 0.4f, camModeParam_Distance_Current);
					transform.localPosition = cameraLocalPosition;

					targetModeParam_Rotation_Current = Quaternion.Euler(20, 20, 0);
					targetNode.rotation = targetModeParam_Rotation_Current;

					yield return new WaitForEndOfFrame();

					Time.timeScale = 1;

					break;
			}

			//EndCase
			mode = modes.ComboCutscene;

			//Set Time
			OnDamageCameraView_StartTime = Time.time;
		}
	}

	/// <summary>
	/// Resets the camera's X/Y offsets and reapplies SideScroll parameters at once instead of
	/// waiting for the next update.
	/// </summary>
	private void clearOnDamageCameraView()
	{
		//End Cinema Efx
		if (currentOnDamageCameraView == OnDamageCameraViews.Xceed)
		{
			//ExceedBG
			StartCoroutine("exceedBG_ClearProcess");
		}

		currentOnDamageCameraView = OnDamageCameraViews.None;
		
		mode = modes.SideScroll;

		cameraLocalPosition = new Vector3(0, 0, cameraLocalPosition.z);
		
		changeParameterByCameraMode();
	}

	/// <summary>
	/// Viewport X/Y run from 0 to 1 across the view, and Z is the distance in front of the camera;
	/// an offset of 0.1 accepts X from -0.1 to 1.1, and points farther than viewportDepth fail.
	/// </summary>
	public static bool visibleOnCamera(Camera cam, float viewportOffset, float viewportDepth, Vector3 worldPosition)
	{
		Vector3 screenPoint = cam.WorldToViewportPoint(worldPosition);

		if (screenPoint.z > viewportDepth)
		{
			return false;
		}

		if (screenPoint.x < -viewportOffset)
		{
			return false;
		}

		if (1f + viewportOffset < screenPoint.x)
		{
			return false;
		}

		if (screenPoint.y < -viewportOffset)
		{
			return false;
		}
		
		if (1f + viewportOffset < screenPoint.y)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Returns false when there is no main camera; each axis has its own margin, and depth is not
	/// checked.
	/// </summary>
	public static bool visibleInViewport(Vector3 worldPosition, Vector2 offsetView)
	{
		if (main)
		{
			if (main.thisCamera)
			{
				Vector3 vp = main.thisCamera.WorldToViewportPoint(worldPosition);

				if (vp.x < 0 - offsetView.x)
				{
					return false;
				}
				if (vp.x > 1 + offsetView.x)
				{
					return false;
				}
				if (vp.y < 0 - offsetView.y)
				{
					return false;
				}
				if (vp.y > 1 + offsetView.y)
				{
					return false;
				}

				return true;
			}

			return false;
		}

		return false;
	}

	/// <summary>
	/// An unknown tag leaves the current reference node in place.
	/// </summary>
	public void setTarget(string targetTag)
	{
		if (Unit.timelineActors.ContainsKey(targetTag))
		{
			referenceNode = Unit.timelineActors[targetTag].transform;
		}
	}

	public void resetTarget()
	{
		if (ChaDirector.main != null)
		{
			referenceNode = ChaDirector.main.transform;
		}
	}

	/// <summary>
	/// Restarts the battle easing; while dead view is on, the X offset is 0 and the distance is
	/// -16.
	/// </summary>
	public void StartDeadView()
	{
		changeStageParameter(DisplayStageModes.Battle);
		deadViewEnabled = true;
	}

	public void ClearDeadView()
	{
		changeStageParameter(DisplayStageModes.Battle);
		deadViewEnabled = false;
	}

	/// <summary>
	/// Must run before exceedBG_Start or startBossCutscene, which use xceedBG_Renderer. The prefab
	/// path pads the character type to four digits, so type 3 loads _0003.
	/// </summary>
	public void xceedBGInitialize()
	{
		xceedLayerMask = (1 << LayerMask.NameToLayer("Player")) | (1 << LayerMask.NameToLayer("Character")) | (1 << LayerMask.NameToLayer("Monster")) | (1 << LayerMask.NameToLayer("Efx"));

		GameObject xceedBG_Prefab = Instantiate(Resources.Load<GameObject>(string.Format("Efx/Skill/Character/Shared/Prefabs/objEfxSkill_S_XceedBG_{0:0000}", (int)ChaDirector.main.chaType)), Vector3.zero, Quaternion.identity) as GameObject;
		xceedBG_Prefab.transform.localScale = Vector3.one;

		xceedBG_Renderer = xceedBG_Prefab.transform.FindChild("BG").GetComponent<MeshRenderer>();
		xceedBG_Renderer.enabled = false;

		xceedBG_Enabled = false;

		xceedBG_Renderer.transform.parent.rotation = Quaternion.Euler(0, -90, 0);
		xceedBG_Renderer.transform.parent.position = Vector3.zero;
	}

	public void exceedBG_Start()
	{
		// Only the character, monster and effect layers render while the background is shown.
		thisCamera.cullingMask = xceedLayerMask;
		xceedBG_Renderer.transform.parent.position = ChaDirector.main.thisTransform.position;

		xceedBG_Renderer.enabled = true;

		xceedBG_Enabled = true;

		UIPlay.main.xceedGroupControl.reset();

		UIX.groupPlayStatus.reset();
		UIX.groupPlayController.reset();
	}

	/// <summary>
	/// Switches the group on and waits for its fade.x to reach 1, restores the culling mask and UI,
	/// then switches it off and waits for fade.x to return to 0.
	/// </summary>
	private IEnumerator exceedBG_ClearProcess()
	{
		UIPlay.main.xceedGroupControl.toggle(true);

		while (UIPlay.main.xceedGroupControl.fade.x < 1)
		{
			yield return new WaitForEndOfFrame();
		}

		thisCamera.cullingMask = defaultLayerMask;
		xceedBG_Renderer.enabled = false;

		UIX.groupPlayStatus.toggle(true);
		UIX.groupPlayController.toggle(true);

		UIPlay.main.xceedGroupControl.toggle(false);

		while (UIPlay.main.xceedGroupControl.fade.x > 0)
		{
			yield return new WaitForEndOfFrame();
		}

		UIPlay.main.xceedGroupControl.reset();

		xceedBG_Enabled = false;
	}

	/// <summary>
	/// Called from LateUpdate outside the lobby; it uses real time so the shader keeps animating
	/// while timeScale is 0.
	/// </summary>
	private void exceedBG_Update()
	{
		if (xceedBG_Enabled)
		{
			UIPlay.main.xceedGroupControl.update(UIPlay.main.xceedGroupCurve, 4.8f);

			xceedBG_Renderer.material.SetFloat(GameManager.shaPropId_Sec, Time.realtimeSinceStartup * 0.05f);
		}
	}

	public void exceedBGClear()
	{
		currentOnDamageCameraView = OnDamageCameraViews.None;

		// Stopping by name only affects coroutines started with the string form, as the clear is.
		StopCoroutine("exceedBG_ClearProcess");

		xceedBG_Enabled = false;
	}

	private MonDirector bossTarget;
	/// <summary>
	/// Forces BossCutscene so updateCamera and the shake skip their work, then for duration real
	/// seconds places the pivot at the boss with camera values from its monster data or fixed
	/// defaults. It ends in SideScroll with firstBlend set.
	/// </summary>
	public IEnumerator startBossCutscene(MonDirector boss, float duration)
	{
		DataBaseMonster monsterData = DataBase.AccessData<DataBaseMonster>(boss.MonId);

		//Stop Efx
		StopCoroutine("startOnDamageCameraView");
		// Sets mode to SideScroll, which the next line overrides.
		clearOnDamageCameraView();

		mode = modes.BossCutscene;

		//Clear ExceedBG
		exceedBGClear();

		UIX.groupMissionDamageEfxSoft.reset();
		UIX.groupMissionDamageEfxHard.reset();

		//ExceedBG
		thisCamera.cullingMask = xceedLayerMask;
		xceedBG_Renderer.transform.parent.position = boss.thisTransform.position;

		xceedBG_Renderer.enabled = true;

		xceedBG_Enabled = true;

		UIPlay.main.xceedGroupControl.reset();

		UIX.groupPlayStatus.reset();
		UIX.groupPlayController.reset();

		//UI
		UIPlay.main.battleInfoGroupControl.reset();
		UIX.groupPlayProgress.reset();

		//EndCase
		bossTarget = boss;
		float endTime = Time.realtimeSinceStartup + duration;
		while (Time.realtimeSinceStartup <= endTime)
		{
			//Set Posion Y
			targetNode.position = new Vector3(bossTarget.thisTransform.position.x, 0.65f, bossTarget.thisTransform.position.z);

			if (monsterData != null)
			{
				targetNode.rotation = Quaternion.Euler(monsterData.Behav_Base.cameraRot);
				transform.localPosition = monsterData.Behav_Base.cameraPos;
			}
			else
			{
				targetNode.rotation = Quaternion.Euler(6, 0, 0);
				transform.localPosition = new Vector3(0, 0.2f, -13);
			}

			yield return new WaitForEndOfFrame();
		}

		//EndCase
		mode = modes.SideScroll;
		changeParameterByCameraMode();
		firstBlend = true;

		// Waiting one fixed step lets updateCamera snap the camera before the mask and UI return.
		yield return new WaitForFixedUpdate();

		//Clear Boss Cutscene
		thisCamera.cullingMask = defaultLayerMask;
		xceedBG_Renderer.enabled = false;

		xceedBG_Enabled = false;

		UIX.groupPlayStatus.toggle(true);
		UIX.groupPlayController.toggle(true);

		//UI
		UIPlay.main.battleInfoGroupControl.toggle(true);
		UIX.groupPlayProgress.toggle(true);
	}
}
