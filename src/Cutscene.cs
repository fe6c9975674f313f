/*
 * Plays a cutscene driven by loaded data. The static Create methods spawn a controller object;
 * startCutscene then loads the data by id, places the stage and its actors, and sets started.
 * After that, FixedUpdate fires each due track once, for every timeline: actor animations, spawned
 * objects, messages, subtitles, voice or SFX, and BGM. Timing is measured in seconds since the
 * start. OnGUI draws the subtitle background and the outlined text from the state that subtitle
 * tracks write. When elapsed time reaches data.timelineEnd, endCutscene deactivates the actors,
 * destroys the flagged ones and destroys the controller along with everything parented under it.
 */
using UnityEngine;
using System.Collections;

public class Cutscene : MonoBehaviour
{

    /// <summary>
    /// Points at the most recently created controller. Create sets it before starting, and
    /// TimelineActorControl's alignment methods read its transform.
    /// </summary>
    public static Cutscene main = null;

    public dbCutsceneData data;

    /// <summary>
    /// Static, so every Cutscene instance shares it. FixedUpdate and OnGUI do nothing until
    /// startCutscene sets it as its last step, and endCutscene clears it.
    /// </summary>
    public static bool started = false;
    float startTime;
    /// <summary>
    /// Seconds since startTime, refreshed each FixedUpdate. It is compared against each track's
    /// timeIn, the subtitle timeout and data.timelineEnd.
    /// </summary>
    float currentTime;
    Color currentGUIWhiteAlpha = Color.white;
    /// <summary>
    /// A two-level table filled by Client.getLocalizeSubtitle. The outer key is a content id padded
    /// to ten digits, and the inner key is a sub id padded to two digits.
    /// </summary>
    Hashtable subtitleData = new Hashtable();
    string subtitleContent = string.Empty;
    Color subtitleColor = Color.white;
    /// <summary>
    /// The timeline time at which the current subtitle stops being drawn. Starting at -1 keeps the
    /// subtitle hidden until a subtitle track fires, because currentTime is never negative.
    /// </summary>
    float subtitleTimeOut = -1f;
    Texture2D subtitleBGTexture;

    void FixedUpdate()
    {
        if (started)
        {
            // Example: startTime 10 and Time.time 12.5 give currentTime 2.5. Every pending track
            // with timeIn up to 2.5 then fires in this step, including several at once after a
            // long gap.
            currentTime = Time.time - startTime;

            // Track Actor Update
            for (int i = 0; i < data.timelineActors.Count; i++)
            {
                dbCutsceneData.TimelineActor act_elem = data.timelineActors[i];
                bool actExecute = false;
                for (int j = 0; j < data.timelineActors[i].tracks.Count; j++)
                {
                    dbCutsceneData.TrackActor trk_elem = data.timelineActors[i].tracks[j];
                    if (!trk_elem.execute)
                    {
                        if (trk_elem.timeIn <= currentTime)
                        {
                            actExecute = true;
                            trk_elem.execute = true;

                            // Load Animation
                            if (trk_elem.animationEnabled)
                            {
                                // The clip name is also stored in currentAnimation, whose setter
                                // forwards it to the actor as an actorPlayAnimation message.
                                act_elem.target.actorAnimation.CrossFade(trk_elem.animationClip.name, trk_elem.animationBlendTime, trk_elem.animationPlayMode);
                                act_elem.target.currentAnimation = trk_elem.animationClip.name;
                            }

                            // Load Object
                            if (trk_elem.loadObjectEnabled)
                            {
                                // Placement depends on loadObjectSpace. In the relative cases the
                                // object is parented only long enough to turn the local position
                                // and Euler rotation into world values, then detached; Unity keeps
                                // the world pose when the parent changes.
                                GameObject newLoaded = Instantiate(trk_elem.loadObjectSource) as GameObject;
                                if (trk_elem.loadObjectSpace == dbCutsceneData.TrackActor.TrackActorSpaces.World)
                                {
                                    newLoaded.transform.position = trk_elem.loadObjectPosition;
                                    newLoaded.transform.rotation = Quaternion.Euler(trk_elem.loadObjectRotation);
                                }
                                else if (trk_elem.loadObjectSpace == dbCutsceneData.TrackActor.TrackActorSpaces.RelativeToStage)
                                {
                                    // Example: with the stage at (10,0,0) and rotated 90 degrees
                                    // about Y, a local offset of (0,0,1) ends up at world
                                    // (11,0,0).
                                    newLoaded.transform.parent = this.transform;
                                    newLoaded.transform.localPosition = trk_elem.loadObjectPosition;
                                    newLoaded.transform.localRotation = Quaternion.Euler(trk_elem.loadObjectRotation);
                                    newLoaded.transform.parent = null;
                                }
                                else if (trk_elem.loadObjectSpace == dbCutsceneData.TrackActor.TrackActorSpaces.RelativeToTimelineObject)
                                {
                                    newLoaded.transform.parent = act_elem.target.transform;
                                    newLoaded.transform.localPosition = trk_elem.loadObjectPosition;
                                    newLoaded.transform.localRotation = Quaternion.Euler(trk_elem.loadObjectRotation);
                                    newLoaded.transform.parent = null;
                                }
                                else if (trk_elem.loadObjectSpace == dbCutsceneData.TrackActor.TrackActorSpaces.RelativeToUnitBone)
                                {
                                    // If the target has no UnitDirector, the object keeps the
                                    // transform it got from Instantiate and stays unparented.
                                    if (act_elem.target.GetComponent<UnitDirector>())
                                    {
                                        UnitDirector tryUnitDir = act_elem.target.GetComponent<UnitDirector>();
                                        // The bone lookup goes from name to index through
                                        // unitBonesHash, then from index to Transform through
                                        // unitBones. The object stays a child of that bone.
                                        newLoaded.transform.parent = tryUnitDir.unitBones[tryUnitDir.unitBonesHash[trk_elem.loadObjectSpaceBoneName]];
                                        newLoaded.transform.localPosition = trk_elem.loadObjectPosition;
                                        newLoaded.transform.localRotation = Quaternion.Euler(trk_elem.loadObjectRotation);
                                    }
                                }
                                // Scale is applied after placement. For every space except the
                                // bone one, the object is unparented at this point, so this is its
                                // world scale; under a bone it is relative to the bone's scale.
                                newLoaded.transform.localScale = trk_elem.loadObjectScale;

                                // The bone case skips reparenting so the object stays attached to
                                // the bone. The other spaces pick their final parent from
                                // loadObjectIsChildOf, and the world pose computed above is kept.
                                if(trk_elem.loadObjectSpace != dbCutsceneData.TrackActor.TrackActorSpaces.RelativeToUnitBone)
                                {
                                     if (trk_elem.loadObjectIsChildOf == dbCutsceneData.TrackParents.World)
                                        {
                                            newLoaded.transform.parent = null;
                                        }
                                        else if (trk_elem.loadObjectIsChildOf == dbCutsceneData.TrackParents.Stage)
                                        {
                                            newLoaded.transform.parent = this.transform;
                                        }
                                        else if (trk_elem.loadObjectIsChildOf == dbCutsceneData.TrackParents.TimelineObject)
                                        {
                                            newLoaded.transform.parent = act_elem.target.transform;
                                        }
                                }
                            }

                            // Send Message
                            if (trk_elem.sendMessageEnabled)
                            {
                                // Each case sends sendMessageText as a method name to the actor's
                                // GameObject, with the matching typed payload. DontRequireReceiver
                                // means a target that has no such method is ignored without error.
                                switch (trk_elem.sendMessageObjectType)
                                {
                                    case dbCutsceneData.TrackMessageObjectTypes.Null:
                                        act_elem.target.gameObject.SendMessage(trk_elem.sendMessageText, null, SendMessageOptions.DontRequireReceiver);
                                        break;

                                    case dbCutsceneData.TrackMessageObjectTypes.Integer:
                                        act_elem.target.gameObject.SendMessage(trk_elem.sendMessageText, trk_elem.sendMessageObjectInteger, SendMessageOptions.DontRequireReceiver);
                                        break;

                                    case dbCutsceneData.TrackMessageObjectTypes.Boolean:
                                        act_elem.target.gameObject.SendMessage(trk_elem.sendMessageText, trk_elem.sendMessageObjectBoolean, SendMessageOptions.DontRequireReceiver);
                                        break;

                                    case dbCutsceneData.TrackMessageObjectTypes.Float:
                                        act_elem.target.gameObject.SendMessage(trk_elem.sendMessageText, trk_elem.sendMessageObjectFloat, SendMessageOptions.DontRequireReceiver);
                                        break;

                                    case dbCutsceneData.TrackMessageObjectTypes.String:
                                        act_elem.target.gameObject.SendMessage(trk_elem.sendMessageText, trk_elem.sendMessageObjectString, SendMessageOptions.DontRequireReceiver);
                                        break;

                                    case dbCutsceneData.TrackMessageObjectTypes.Color:
                                        act_elem.target.gameObject.SendMessage(trk_elem.sendMessageText, trk_elem.sendMessageObjectColor, SendMessageOptions.DontRequireReceiver);
                                        break;

                                    case dbCutsceneData.TrackMessageObjectTypes.Vector2:
                                        act_elem.target.gameObject.SendMessage(trk_elem.sendMessageText, trk_elem.sendMessageObjectVector2, SendMessageOptions.DontRequireReceiver);
                                        break;

                                    case dbCutsceneData.TrackMessageObjectTypes.Vector3:
                                        act_elem.target.gameObject.SendMessage(trk_elem.sendMessageText, trk_elem.sendMessageObjectVector3, SendMessageOptions.DontRequireReceiver);
                                        break;

                                    case dbCutsceneData.TrackMessageObjectTypes.Vector4:
                                        act_elem.target.gameObject.SendMessage(trk_elem.sendMessageText, trk_elem.sendMessageObjectVector4, SendMessageOptions.DontRequireReceiver);
                                        break;

                                    case dbCutsceneData.TrackMessageObjectTypes.AnimationCurve:
                                        act_elem.target.gameObject.SendMessage(trk_elem.sendMessageText, trk_elem.sendMessageObjectCurve, SendMessageOptions.DontRequireReceiver);
                                        break;
                                }
                            }
                        }
                    }
                }

                // Fired tracks were marked execute and are now removed from the list, so each runs
                // once and later steps scan only pending tracks. Removal waits until the inner
                // loop ends so that index j stays valid while scanning.
                if (actExecute)
                {
                    act_elem.tracks.RemoveAll(element => element.execute == true);
                }
            }

            // Track Subtitle Update
            for (int i = 0; i < data.timelineSubtitles.Count; i++)
            {
                dbCutsceneData.TimelineSubtitle sub_elem = data.timelineSubtitles[i];
                bool subExecute = false;
                for (int j = 0; j < data.timelineSubtitles[i].tracks.Count; j++)
                {
                    dbCutsceneData.TrackSubtitle trk_elem = data.timelineSubtitles[i].tracks[j];
                    if (!trk_elem.execute)
                    {
                        if (trk_elem.timeIn <= currentTime)
                        {
                            subExecute = true;
                            trk_elem.execute = true;
                            // Example: contentId 42 and contentIdSub 3 look up
                            // subtitleData["0000000042"]["03"]. The new text, colour and timeOut
                            // replace whatever subtitle was showing.
                            subtitleContent = (subtitleData[string.Format("{0:0000000000}", trk_elem.contentId)] as Hashtable)[string.Format("{0:00}", trk_elem.contentIdSub)].ToString();
                            subtitleColor = trk_elem.color;
                            // timeOut is on the timeline clock, so OnGUI shows the text until
                            // currentTime passes it.
                            subtitleTimeOut = trk_elem.timeOut;
                        }
                    }
                }

                if (subExecute)
                {
                    sub_elem.tracks.RemoveAll(element => element.execute == true);
                }
            }

            // Track Voice Update
            for (int i = 0; i < data.timelineVoices.Count; i++)
            {
                dbCutsceneData.TimelineVoice voi_elem = data.timelineVoices[i];
                if (!voi_elem.isSFX  || voi_elem.isSFX)
                {
                    bool voiExecute = false;
                    for (int j = 0; j < data.timelineVoices[i].tracks.Count; j++)
                    {
                        dbCutsceneData.TrackVoice trk_elem = data.timelineVoices[i].tracks[j];
                        if (!trk_elem.execute)
                        {
                            if (trk_elem.timeIn <= currentTime)
                            {
                                voiExecute = true;
                                trk_elem.execute = true;

                                if (!voi_elem.isSFX)
                                {
                                    AudioClip pVoice = trk_elem.clip;
                                    // Names containing '@' are localised. The part before the
                                    // first '@' is joined with Client.language for both the folder
                                    // and the suffix. For example, greet@Thai with a language
                                    // named Lang loads Sounds/Voice/Lang/greet@Lang. If that file
                                    // is missing and the language is not Thai, the Thai file is
                                    // tried instead. Names without '@' play the clip as given.
                                    if (trk_elem.clip.name.Contains("@"))
                                    {
                                        pVoice = Resources.Load("Sounds/Voice/" + Client.language + "/" + trk_elem.clip.name.Split('@')[0] + "@" + Client.language) as AudioClip;
                                        if (pVoice == null)
                                        {
                                            if (Client.language != Client.Languages.Thai)
                                            {
                                                pVoice = Resources.Load("Sounds/Voice/Thai/" + trk_elem.clip.name.Split('@')[0] + "@Thai") as AudioClip;
                                            }
                                        }
                                    }
                                    // If no clip is found, nothing plays, but the track still
                                    // counts as executed and is removed.
                                    if (pVoice != null)
                                    {
                                        GameObject tmpVoice = new GameObject("Voice " + pVoice.name);
                                        tmpVoice.transform.parent = this.transform;
                                        AudioSource tmpVoiceSource = tmpVoice.AddComponent<AudioSource>();
                                        tmpVoiceSource.clip = pVoice;
                                        // A spatialBlend of 0 plays the voice fully in 2D. The SFX
                                        // branch leaves the AudioSource at its default.
                                        tmpVoiceSource.spatialBlend = 0f;
                                        tmpVoiceSource.volume = 1f;
                                        tmpVoiceSource.Play();
                                        // Each line gets its own temporary object under the
                                        // controller, destroyed 0.2 s after the clip's length. If
                                        // the cutscene ends earlier, the object is destroyed with
                                        // the controller.
                                        Destroy(tmpVoice, pVoice.length + 0.2f);
                                    }
                                }
                                else
                                {
                                    AudioClip pVoice = trk_elem.clip;

                                    if (pVoice != null)
                                    {
                                        GameObject tmpVoice = new GameObject("SFX " + pVoice.name);
                                        tmpVoice.transform.parent = this.transform;
                                        AudioSource tmpVoiceSource = tmpVoice.AddComponent<AudioSource>();
                                        tmpVoiceSource.clip = pVoice;
                                        tmpVoiceSource.volume = 1f;
                                        tmpVoiceSource.Play();
                                        Destroy(tmpVoice, pVoice.length + 0.2f);
                                    }
                                }

                            }
                        }
                    }

                    if (voiExecute)
                    {
                        voi_elem.tracks.RemoveAll(element => element.execute == true);
                    }

                }
            }

            // Track BGM Update
            for (int i = 0; i < data.timelineBGMs.Count; i++)
            {
                dbCutsceneData.TimelineBGM bgm_elem = data.timelineBGMs[i];
                // Timelines flagged controlMainBGM are skipped here, so their tracks never play or
                // get removed in this loop.
                if (bgm_elem.controlMainBGM)
                {
                    continue;
                }

                bool bgmExecute = false;
                for (int j = 0; j < data.timelineBGMs[i].tracks.Count; j++)
                {
                    dbCutsceneData.TrackBGM trk_elem = data.timelineBGMs[i].tracks[j];
                    if (!trk_elem.execute)
                    {
                        if (trk_elem.timeIn <= currentTime)
                        {
                            bgmExecute = true;
                            trk_elem.execute = true;

                            // Each BGM track gets its own looping source. The attached
                            // TrackBGMControl shapes its volume and ends it.
                            GameObject newTrackAudio = new GameObject("BGM " + trk_elem.clip.name);
                            newTrackAudio.transform.parent = this.transform;

                            AudioSource newAudio = newTrackAudio.AddComponent<AudioSource>();
                            newAudio.clip = trk_elem.clip;
                            newAudio.loop = true;

                            TrackBGMControl newCtrl = newTrackAudio.AddComponent<TrackBGMControl>();
                            newCtrl.volumeCurve = trk_elem.volumeCurve;
                            newCtrl.startTime = Time.time;
                            // The track's length is moved onto the global clock. Example: timeIn 3
                            // and timeOut 10, fired at Time.time 20, give a timeout of 27, so the
                            // looping music is destroyed 7 s later.
                            newCtrl.timeout = Time.time + (trk_elem.timeOut - trk_elem.timeIn);

                            newAudio.Play();
                        }
                    }
                }

                if (bgmExecute)
                {
                    bgm_elem.tracks.RemoveAll(element => element.execute == true);
                }
            }

            // End Cutscene
            if (currentTime >= data.timelineEnd)
            {
                // This check runs after every track loop, so tracks due at or before timelineEnd
                // still fire in the final step.
                endCutscene();
            }
        }
    }

    void OnGUI()
    {
        if (started)
        {
            // Subtitle BG
            if (data.subtitleBGEnabled)
            {
                // For the first half second the background's alpha rises as elapsed time times 2
                // (0.25 s gives 0.5). For the last half second before timelineEnd it falls as
                // remaining time times 2. Otherwise the background is opaque. The fade-in reads
                // Time.time directly, while the fade-out uses currentTime from the last
                // FixedUpdate.
                if ((Time.time - startTime) < 0.5f)
                {
                    currentGUIWhiteAlpha.a = Mathf.Clamp((Time.time - startTime), 0f, 0.5f) * 2f;
                    GUI.color = currentGUIWhiteAlpha;
                }
                else if ((data.timelineEnd - currentTime) < 0.5f)
                {
                    currentGUIWhiteAlpha.a = Mathf.Clamp((data.timelineEnd - currentTime), 0f, 0.5f) * 2f;
                    GUI.color = currentGUIWhiteAlpha;
                }
                else 
                {
                    GUI.color = Color.white;
                }

                // The band covers the bottom fifth of the screen height, with its width taken from
                // Client.ScreenSize.x. The subtitle text uses the same rectangle.
                GUI.DrawTexture(new Rect(0, Screen.height - (Screen.height * 0.2f), Client.ScreenSize.x, Screen.height * 0.2f), subtitleBGTexture);
            }

            // Subtitle
            if (subtitleTimeOut >= currentTime)
            {
                // Resets GUI.color so the background's fade alpha does not tint the text.
                GUI.color = Color.white;
                Rect subtitleFrame = new Rect(0, Screen.height - (Screen.height * 0.2f), Client.ScreenSize.x, Screen.height * 0.2f);

                // Builds a soft black outline: four diagonal copies offset by 2 pixels at alpha
                // 0.1, then four straight ones at alpha 0.2. The coloured text goes on top last.
                // Every label uses the GUI skin style named Subtitle.
                GUI.contentColor = new Color(0, 0, 0, 0.1f);
                GUI.Label(new Rect(subtitleFrame.x + 2, subtitleFrame.y + 2, subtitleFrame.width, subtitleFrame.height) , subtitleContent, "Subtitle");
                GUI.Label(new Rect(subtitleFrame.x - 2, subtitleFrame.y - 2, subtitleFrame.width, subtitleFrame.height), subtitleContent, "Subtitle");
                GUI.Label(new Rect(subtitleFrame.x + 2, subtitleFrame.y - 2, subtitleFrame.width, subtitleFrame.height), subtitleContent, "Subtitle");
                GUI.Label(new Rect(subtitleFrame.x - 2, subtitleFrame.y + 2, subtitleFrame.width, subtitleFrame.height), subtitleContent, "Subtitle");

                GUI.contentColor = new Color(0, 0, 0, 0.2f);
                GUI.Label(new Rect(subtitleFrame.x + 2, subtitleFrame.y, subtitleFrame.width, subtitleFrame.height), subtitleContent, "Subtitle");
                GUI.Label(new Rect(subtitleFrame.x - 2, subtitleFrame.y, subtitleFrame.width, subtitleFrame.height), subtitleContent, "Subtitle");
                GUI.Label(new Rect(subtitleFrame.x, subtitleFrame.y + 2, subtitleFrame.width, subtitleFrame.height), subtitleContent, "Subtitle");
                GUI.Label(new Rect(subtitleFrame.x, subtitleFrame.y - 2, subtitleFrame.width, subtitleFrame.height), subtitleContent, "Subtitle");

                GUI.contentColor = new Color(0, 0, 0, 0.1f);

                GUI.contentColor = subtitleColor;
                GUI.Label(subtitleFrame, subtitleContent, "Subtitle");
            }

        }
    }


    /// <summary>
    /// Loads the data and prepares the stage and actors. Only the final steps set the clock and
    /// started, so the update loops never see a partial setup. If the resource is not found, the
    /// method logs an error and returns with started unchanged, leaving the controller object in
    /// place.
    /// </summary>
    public void startCutscene(int cutsceneId, bool overrideStageOrigin, Vector3 stageOrigin)
    {
        // Ids below 1000000000 load from the Cutscenes folder and larger ones from its Monster
        // subfolder. Both pad the id to ten digits; for example, 1234 becomes csn0000001234.
        if (cutsceneId < 1000000000)
        {
            data = Instantiate(Resources.Load("LocalData/Cutscenes/csn" + string.Format("{0:0000000000}", cutsceneId))) as dbCutsceneData;
        }
        else
        {
            data = Instantiate(Resources.Load("LocalData/Cutscenes/Monster/csn" + string.Format("{0:0000000000}", cutsceneId))) as dbCutsceneData;
        }

        if (data == null)
        {
            Debug.LogError("Notfound Cutscene Data.");
            return;
        }

        // A caller-given origin applies only when the data does not set useCustomOrigin. The stage
        // rotation always comes from the data.
        if (overrideStageOrigin && !data.useCustomOrigin)
        {
            this.transform.position = stageOrigin;
        }
        else
        {
            this.transform.position = data.originPoint;
        }

        this.transform.rotation = Quaternion.Euler(data.originRotation);

        // Preload Timeline Actors
        for (int i = 0; i < data.timelineActors.Count; i++)
        {
            // Tag-sourced actors reuse a TimelineActorControl already registered in
            // Unit.timelineActors under sourceTag. Other actors are instantiated and placed by
            // parenting them to the stage temporarily, the same way loaded objects are.
            if (data.timelineActors[i].actorSource == dbCutsceneData.TimelineSources.Tag)
            {
                data.timelineActors[i].target = Unit.timelineActors[data.timelineActors[i].sourceTag];
            }
            else
            {
                GameObject newActorObject = Instantiate(data.timelineActors[i].sourceGameObject) as GameObject;

                if (data.timelineActors[i].sourceGameObjectSpace == dbCutsceneData.TimelineSpaces.World)
                {
                    newActorObject.transform.position = data.timelineActors[i].sourceGameObjectPosition;
                    newActorObject.transform.rotation = Quaternion.Euler(data.timelineActors[i].sourceGameObjectRotation);
                }
                else if (data.timelineActors[i].sourceGameObjectSpace == dbCutsceneData.TimelineSpaces.RelativeToStage)
                {
                    newActorObject.transform.parent = this.transform;
                    newActorObject.transform.localPosition = data.timelineActors[i].sourceGameObjectPosition;
                    newActorObject.transform.localRotation = Quaternion.Euler(data.timelineActors[i].sourceGameObjectRotation);
                    newActorObject.transform.parent = null;
                }

                newActorObject.transform.localScale = data.timelineActors[i].sourceGameObjectScale;

                if (data.timelineActors[i].sourceGameObjectIsChildOf == dbCutsceneData.TimelineParents.World)
                {
                    newActorObject.transform.parent = null;
                }
                else if (data.timelineActors[i].sourceGameObjectIsChildOf == dbCutsceneData.TimelineParents.Stage)
                {
                    newActorObject.transform.parent = this.transform;
                }

                // An existing TimelineActorControl on the prefab is reused, and one is added
                // otherwise, so every instantiated actor target has one.
                if (newActorObject.GetComponent<TimelineActorControl>())
                {
                    data.timelineActors[i].target = newActorObject.GetComponent<TimelineActorControl>();
                }
                else
                {
                    data.timelineActors[i].target = newActorObject.AddComponent<TimelineActorControl>();
                }

                // A non-empty sourceGameObjectTag registers the new actor in Unit.timelineActors,
                // where Tag-sourced actors later in the list can find it.
                if (data.timelineActors[i].sourceGameObjectTag != string.Empty)
                {
                    Unit.timelineActors.Add(data.timelineActors[i].sourceGameObjectTag, data.timelineActors[i].target);
                }
            }
            // The isActive setter also sends TimelineActorChange(true) to the actor's object.
            data.timelineActors[i].target.isActive = true;
        }



        // Preloader
        subtitleData = Client.getLocalizeSubtitle(); // Load Local Subtitle

        // The subtitle table and background texture load before started is set, because OnGUI
        // reads them as soon as it is.
        if (data.subtitleBGEnabled)
        {
            subtitleBGTexture = Resources.Load("GUI/Textures/HUDDialog/texHUDDialog_SubtitleBG") as Texture2D;
        }

        startTime = Time.time;
        currentTime = 0;
        started = true;
    }

    /// <summary>
    /// Clears started first. Then each actor receives TimelineActorChange(false) through isActive,
    /// and actors marked destroyOnEnding are destroyed. Destroying the controller also removes its
    /// children, including any playing voice, SFX and BGM objects and anything parented to the
    /// stage.
    /// </summary>
    void endCutscene()
    {
        started = false;
        for (int i = 0; i < data.timelineActors.Count; i++)
        {
            data.timelineActors[i].target.isActive = false;

            if (data.timelineActors[i].destroyOnEnding)
            {
                Destroy(data.timelineActors[i].target.gameObject);
            }
        }

        Destroy(this.gameObject);
    }

    public static void Create(int cutsceneId)
    {
        // Without an origin argument, the stage is placed at data.originPoint.
        Create(cutsceneId, false, Vector3.zero);
    }

    public static void Create(int cutsceneId, Vector3 stageOrigin)
    {
        // With an origin argument, the stage is placed there unless the data sets useCustomOrigin.
        Create(cutsceneId, true, stageOrigin);
    }

    public static void Create(int cutsceneId, bool overrideStageOrigin, Vector3 stageOrigin)
    {
        // Each call spawns a fresh controller object and makes it main before starting, so main
        // always points at the newest cutscene.
        GameObject newCtrl = new GameObject("Cutscene Control");
        Cutscene newCtrlCmp = newCtrl.AddComponent<Cutscene>();

        Cutscene.main = newCtrlCmp;
        Cutscene.main.startCutscene(cutsceneId, overrideStageOrigin, stageOrigin);
    }

}
