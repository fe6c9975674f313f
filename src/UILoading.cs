/*
 * Drives a loading screen that survives scene loads: it shows a random tip and one of three random
 * images, then fills a progress bar. The bar stays idle until progressSetStreamingBundleList
 * supplies the bundles to watch. After that, progressUpdate recomputes the bar every frame from
 * DataManager's loaded and streaming bundles, plus the lobby scene when asked. Once everything is
 * in, it stops updating. The object destroys itself when the shared loading group's canvas group
 * is null.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UILoading : MonoBehaviour
{
	public static UILoading main;
	public Camera sceneCamera;
	public Canvas canvas;
	public CanvasGroup loadGroup;
	public AnimationCurve loadGroup_FadeCurve = new AnimationCurve();
	public Text loadText_Tutorial;
	private static readonly string[] tips = new string[]
	{
		"Have fun and enjoy playing!",
		"Gear yourself up and setup your mercenary skills. It's a mutual help towards others who will help you.",
		"Don't forget to setup your skills before heading into battle",
		"Passive skills only work when they are put into the skill slots",
		"Carefully choose your active skills",
		"You can add friends and create or join guilds to have friends when playing",
		"Guild and solo rankings will give you great amount of resources to help in your adventure",
		"Don’t be afraid to use potions, they are cheap and very effective",
		"The more attacks you can perform, the faster you charge your overdrive guage",
		"Try learning blasters’ attack patterns, dangerous ones are choreographed with a warning sign",
		"You can have it easy with auto play, but you won't go very far",
		"Mercenaries will only assist you when you press the assist command",
		"Skills will help you greatly in reducing your down time when your combo ends",
		"Some skills are weak but fast, some are strong and can stagger bosses",
		"Overdrive and exceed will give you a small frame of being invincible",
		"Remember, blocking attacks will help you prevent all damage from enemies"
	};
	public Text loadText_Status;
	public Text loadText_Bundle;
	public Image[] loadImageRandom;
	public Image progressBar;
	private string[] progressStreamingBundle = new string[0];
	private float progressBarCurrentPercentage;
	/// <summary>
	/// Starts at 0.001 wide, the same lower bound that progressUpdate clamps to.
	/// </summary>
	private Vector3 progressBarScale = new Vector3(0.001f, 1f, 1f);
	private float progressBarPerBundlePercentage = 1f;
	private bool progressBarStart;
	private bool progressBarEnd;
	private bool progressLoadLobby = true;
	private void Awake()
	{
		UILoading.main = this;
	}
	private void Start()
	{
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		base.gameObject.name = "01_UI";
		UIX.groupLoading.initial(this.loadGroup, false);
		this.loadText_Tutorial.text = UILoading.tips[UnityEngine.Random.Range(0, UILoading.tips.Length)];
		this.loadText_Status.text = "Waiting...";
		// The integer Random.Range excludes its upper bound, so this picks index 0, 1 or 2 and
		// needs at least three images.
		this.loadImageRandom[UnityEngine.Random.Range(0, 3)].gameObject.SetActive(true);
		UIX.groupLoading.show();
	}
	private void Update()
	{
		// A null canvas group, including one that has been destroyed, makes this screen remove
		// itself.
		if (UIX.groupLoading.canvasGroup != null)
		{
			UIX.groupLoading.update(this.loadGroup_FadeCurve);
		}
		else
		{
			this.clear();
		}
		string text = "Streaming Assets...";
		foreach (KeyValuePair<string, WWW> current in DataManager.assetBundleStreamingList)
		{
			text = text + "\n" + current.Key + " " + string.Format("{0:00.00}", current.Value.progress * 100f) + "%";
		}
		this.loadText_Bundle.text = string.Empty;
		this.progressUpdate();
	}
	public void clear()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}
	/// <summary>
	/// Each bundle gets an equal share of the bar; for 5 bundles that is 0.2 each. Calling this
	/// clears the end flag, so the bar starts tracking again.
	/// </summary>
	public void progressSetStreamingBundleList(string[] newStreamingBundle, bool isProgressLoadLobby)
	{
		this.progressStreamingBundle = newStreamingBundle;
		this.progressBarPerBundlePercentage = 1f / (float)this.progressStreamingBundle.Length;
		this.progressLoadLobby = isProgressLoadLobby;
		this.progressBarEnd = false;
		this.progressBarStart = true;
	}
	private void progressUpdate()
	{
		if (!this.progressBarEnd)
		{
			if (this.progressBarStart)
			{
				if (this.progressStreamingBundle.Length > 0)
				{
					this.progressBarCurrentPercentage = 0f;
					bool flag = true;
					// When the lobby scene is also loading, bundles fill only 80% of the bar and
					// the finished scene adds the last 20%.
					float num = (!this.progressLoadLobby) ? 1f : 0.8f;
					if (DataManager.assetResourceType == DataManager.AssetResourceTypes.OnlineBundle)
					{
						for (int i = 0; i < this.progressStreamingBundle.Length; i++)
						{
							if (DataManager.assetBundleLoaded.ContainsKey(this.progressStreamingBundle[i]))
							{
								this.progressBarCurrentPercentage += this.progressBarPerBundlePercentage;
							}
							else
							{
								// Any bundle not yet loaded keeps the bar from finishing, even
								// while it adds partial progress.
								flag = false;
								if (DataManager.assetBundleStreamingList.ContainsKey(this.progressStreamingBundle[i]))
								{
									this.progressBarCurrentPercentage += this.progressBarPerBundlePercentage * DataManager.assetBundleStreamingList[this.progressStreamingBundle[i]].progress;
								}
							}
						}
						// For example, with 5 bundles and the lobby, 4 loaded and 1 at 0.5 gives
						// 0.9 × 0.8 = 0.72. The bar reaches 0.92 once the lobby scene is complete.
						this.progressBarCurrentPercentage *= num;
					}
					else
					{
						this.progressBarCurrentPercentage = num;
					}
					if (this.progressLoadLobby)
					{
						if (ClientManager.main.lobbyLoadSceneComplete)
						{
							this.progressBarCurrentPercentage += 0.2f;
						}
						else
						{
							flag = false;
						}
					}
					// Finished only when every bundle is loaded and, if the lobby applies, its
					// scene is complete. After that the bar is frozen at its last value.
					if (flag)
					{
						this.loadText_Status.text = "Starting...";
						this.progressBarEnd = true;
					}
					else
					{
						this.loadText_Status.text = "Downloading content...";
					}
					// The lower clamp keeps the bar's X scale above zero.
					this.progressBarCurrentPercentage = Mathf.Clamp(this.progressBarCurrentPercentage, 0.001f, 1f);
					this.progressBarScale.x = this.progressBarCurrentPercentage;
					this.progressBar.rectTransform.localScale = this.progressBarScale;
				}
			}
			else
			{
				this.loadText_Status.text = "Waiting...";
			}
		}
	}
}
