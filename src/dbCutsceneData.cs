/*
 * Stores a cutscene definition as a Unity asset: global options plus five lists of timelines, for
 * cameras, actors, subtitles, voices and background music. Each timeline has its own setup fields
 * and a list of tracks, and every track class starts with the same locked, execute, timeIn and
 * label fields. The nested classes are marked Serializable so the lists and their contents are
 * saved inside the asset. The enums at the end type the mode fields that sit beside paired
 * alternatives, such as sourceTag next to sourceGameObject. The class holds data only and declares
 * no methods.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class dbCutsceneData : ScriptableObject {

	/// <summary>
	/// Field initializers give the defaults of a newly created asset; saved values replace them
	/// when the asset loads.
	/// </summary>
	public bool editorLocked = true;
	public Vector2 editorScrollPosition = new Vector2(0,0);
	public string label = "untitle";
	public bool useCustomOrigin = false;
	public Vector3 originPoint = Vector3.zero;
	public Vector3 originRotation = Vector3.zero;
	public bool subtitleBGEnabled = false;
	public bool lockPlayerCharacter = false;
	public bool lockPlayerInput = false;
	public bool lockMonsterAI = false;
	public bool hideGUI = false;
	public float timelineEnd = 1.0f;
	public float timelineLenght = 10.0f;
	/// <summary>
	/// Each timeline list is preceded by a bool of the same name ending in _Toggle, saved with the
	/// asset.
	/// </summary>
	public bool timelineCameras_Toggle = false;
	public List<TimelineCamera> timelineCameras = new List<TimelineCamera>();
	public bool timelineActors_Toggle = false;
	public List<TimelineActor> timelineActors = new List<TimelineActor>();
	public bool timelineSubtitles_Toggle = false;
	public List<TimelineSubtitle> timelineSubtitles = new List<TimelineSubtitle>();
	public bool timelineVoices_Toggle = false;
	public List<TimelineVoice> timelineVoices = new List<TimelineVoice>();
	public bool timelineBGMs_Toggle = false;
	public List<TimelineBGM> timelineBGMs = new List<TimelineBGM>();

	[Serializable]
	public class TimelineCamera{

		public enum CameraSpaces{
			World,
			RelativeToStage,
			RelativeToActor
		}
		
		public enum CameraParents{
			World,
			Stage,
			Actor
		}

		public string label = "untitle";
		/// <summary>
		/// TimelineSources has two members, Tag and Instantiate, matching the sourceTag and
		/// sourceGameObject fields; the default is Tag.
		/// </summary>
		public TimelineSources cameraSource = TimelineSources.Tag;
		public GameObject sourceGameObject = null;
		public string sourceTag = string.Empty;
		public CameraSpaces sourceGameObjectSpace = CameraSpaces.World;
		public string sourceGameObjectSpace_ActorTag = string.Empty;
		public Vector3 sourceGameObjectPosition = Vector3.zero;
		public Vector3 sourceGameObjectRotation = Vector3.zero;
		public Vector3 sourceGameObjectScale = Vector3.one;
		public CameraParents sourceGameObjectIsChildOf = CameraParents.World;
		public string sourceGameObjectIsChildOf_ActorTag = string.Empty;
		public bool destroyOnEnding = false;
		/// <summary>
		/// The cmt fields repeat the source group with a source mode, tag, GameObject, space,
		/// transform values, parent and destroy flag, and add a Transform target with an offset and
		/// an X clamp flag.
		/// </summary>
		public Transform cmtTarget = null;
		public string cmtTag = string.Empty;
		public CameraSpaces cmtGameObjectSpace = CameraSpaces.World;
		public string cmtGameObjectSpace_ActorTag = string.Empty;
		public Vector3 cmtGameObjectPosition = Vector3.zero;
		public Vector3 cmtGameObjectRotation = Vector3.zero;
		public Vector3 cmtGameObjectScale = Vector3.one;
		public CameraParents cmtGameObjectIsChildOf = CameraParents.World;
		public string cmtGameObjectIsChildOf_ActorTag = string.Empty;
		public bool cmtEnabled = false;
		public Vector3 cmtTargetOffset = Vector3.zero;
		public bool cmtTargetClampX = false;
		public TimelineSources cmtSource = TimelineSources.Tag;
		public GameObject cmtGameObject = null;
		public bool cmtDestroyOnEnding = false;
		
		public List<TrackCamera> tracks = new List<TrackCamera>();
	}

	[Serializable]
	public class TrackCamera{
		
		/// <summary>
		/// locked, execute, timeIn and label open every track class in this file; timeIn starts at
		/// 0.
		/// </summary>
		public bool locked = false;
		public bool execute = false;
		public float timeIn = 0.0f;
		public string label = "untitle";
		
		public bool animationEnabled = false;
		public AnimationClip animationClip = null;
		public float animationBlendTime = 0.0f;
		public PlayMode animationPlayMode = PlayMode.StopAll;

		public bool depthEnabled = false;
		public int depthValue = 0;
		
		public bool sendMessageEnabled = false;
		public string sendMessageText = string.Empty;
		
		/// <summary>
		/// The default 0 is TrackMessageObjectTypes.Null. The nine members after Null match, in
		/// order, the nine sendMessageObject fields that follow, Integer through AnimationCurve.
		/// </summary>
		public TrackMessageObjectTypes sendMessageObjectType = 0;
		public int sendMessageObjectInteger = 0;
		public bool sendMessageObjectBoolean = false;
		public float sendMessageObjectFloat = 0f;
		public string sendMessageObjectString = string.Empty;
		public Color sendMessageObjectColor = Color.white;
		public Vector2 sendMessageObjectVector2 = Vector2.zero;
		public Vector3 sendMessageObjectVector3 = Vector3.zero;
		public Vector4 sendMessageObjectVector4 = Vector4.zero;
		/// <summary>
		/// The curve starts with no keys, so evaluating it before any keys are added gives 0.
		/// </summary>
		public AnimationCurve sendMessageObjectCurve = new AnimationCurve();
	}

	[Serializable]
	public class TimelineActor{

		public string label = "untitle";
		public TimelineActorControl target;
		public TimelineSources actorSource = TimelineSources.Tag;
		public GameObject sourceGameObject = null;
		public string sourceTag = string.Empty;
		public TimelineSpaces sourceGameObjectSpace = TimelineSpaces.World;
		public Vector3 sourceGameObjectPosition = Vector3.zero;
		public Vector3 sourceGameObjectRotation = Vector3.zero;
		public Vector3 sourceGameObjectScale = Vector3.one;
		public string sourceGameObjectTag = string.Empty;
		public TimelineParents sourceGameObjectIsChildOf = TimelineParents.World;
		public bool destroyOnEnding = false;

		public List<TrackActor> tracks = new List<TrackActor>();
	}

	[Serializable]
	public class TrackActor{
		
		public bool locked = false;
		public bool execute = false;
		public float timeIn = 0.0f;
		public string label = "untitle";
		
		public bool animationEnabled = false;
		public AnimationClip animationClip = null;
		public float animationBlendTime = 0.0f;
		public PlayMode animationPlayMode = PlayMode.StopAll;

		/// <summary>
		/// RelativeToUnitBone is the only member with a companion string field,
		/// loadObjectSpaceBoneName.
		/// </summary>
		public enum TrackActorSpaces{
			World,
			RelativeToStage,
			RelativeToTimelineObject,
			RelativeToUnitBone
		}

		public bool loadObjectEnabled = false;
		public GameObject loadObjectSource;
		public TrackActorSpaces loadObjectSpace = TrackActorSpaces.World;
		public string loadObjectSpaceBoneName = string.Empty;
		public Vector3 loadObjectPosition = Vector3.zero;
		public Vector3 loadObjectRotation = Vector3.zero;
		public Vector3 loadObjectScale = Vector3.one;
		/// <summary>
		/// TrackParents.TimelineObject lines up with TrackActorSpaces.RelativeToTimelineObject, so
		/// the parent and the space choices can name the same object.
		/// </summary>
		public TrackParents loadObjectIsChildOf = TrackParents.World;

		public bool sendMessageEnabled = false;
		public string sendMessageText = string.Empty;

		public TrackMessageObjectTypes sendMessageObjectType = 0;
		public int sendMessageObjectInteger = 0;
		public bool sendMessageObjectBoolean = false;
		public float sendMessageObjectFloat = 0f;
		public string sendMessageObjectString = string.Empty;
		public Color sendMessageObjectColor = Color.white;
		public Vector2 sendMessageObjectVector2 = Vector2.zero;
		public Vector3 sendMessageObjectVector3 = Vector3.zero;
		public Vector4 sendMessageObjectVector4 = Vector4.zero;
		public AnimationCurve sendMessageObjectCurve = new AnimationCurve();
	}

	[Serializable]
	public class TimelineSubtitle{
		public string label = "untitle";
		public List<TrackSubtitle> tracks = new List<TrackSubtitle>();
	}

	[Serializable]
	public class TrackSubtitle{

		public bool locked = false;
		public bool execute = false;
		public float timeIn = 0.0f;
		public string label = "untitle";

		/// <summary>
		/// timeOut starts at 1 and timeIn at 0, so a new subtitle track spans one unit.
		/// </summary>
		public float timeOut = 1.0f;

		public int contentId = -1;
		public int contentIdSub = -1;
		public string contentPreview = "n/a";

		public Color color = Color.white;
	}

	[Serializable]
	public class TimelineVoice{
		public string label = "untitle";
		public bool isSFX = false;
		public List<TrackVoice> tracks = new List<TrackVoice>();
	}

	[Serializable]
	public class TrackVoice{
		
		public bool locked = false;
		public bool execute = false;
		public float timeIn = 0.0f;
		public string label = "untitle";
		public AudioClip clip = null;
	}

	[Serializable]
	public class TimelineBGM{
		public string label = "untitle";
		public bool controlMainBGM = false;
		/// <summary>
		/// Like every AnimationCurve field in these classes, this one is created with no keys.
		/// </summary>
		public AnimationCurve controlMainBGMVolume = new AnimationCurve();
		public List<TrackBGM> tracks = new List<TrackBGM>();
	}

	[Serializable]
	public class TrackBGM{
		
		public bool locked = false;
		public bool execute = false;
		public float timeIn = 0.0f;
		public string label = "untitle";
		public AudioClip clip = null;

		public float timeOut = 1.0f;
		/// <summary>
		/// TrackBGM is the only track with both a clip and a timeOut; TrackVoice has only the clip
		/// and TrackSubtitle only the timeOut.
		/// </summary>
		public AnimationCurve volumeCurve = new AnimationCurve();
	}

	public enum TransformSpaces{
		World,
		Local
	}

	public enum TrackMessageObjectTypes{
		Null,
		Integer,
		Boolean,
		Float,
		String,
		Color,
		Vector2,
		Vector3,
		Vector4,
		AnimationCurve
	}

	/// <summary>
	/// The members after None match the five timeline lists in the order those lists are declared.
	/// </summary>
	public enum TrackTypes{
		None,
		Camera,
		Actor,
		Subtitle,
		Voice,
		BGM
	}



	public enum TimelineSpaces{
		World,
		RelativeToStage
	}
	
	public enum TimelineParents{
		World,
		Stage
	}

	/// <summary>
	/// The trailing comma after Instantiate adds no member; there are exactly two modes.
	/// </summary>
	public enum TimelineSources{
		Tag,
		Instantiate,
	}

	/// <summary>
	/// TrackSpaces has the same members as TrackActorSpaces minus RelativeToUnitBone; TrackActor
	/// uses its own nested enum instead.
	/// </summary>
	public enum TrackSpaces{
		World,
		RelativeToStage,
		RelativeToTimelineObject
	}

	public enum TrackParents{
		World,
		Stage,
		TimelineObject
	}
}
