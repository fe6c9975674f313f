/*
 * Runs a pooled monster-defeat effect in two phases. StartEffect places the object at the given x
 * with a fixed height and depth, picks a random peak, end depth and yaw, and takes spread-out
 * speed, force and curve choices from static counters that all instances share. In the Crystal
 * phase, Update bounces and spins the crystal while it drifts along +x. In the Trail phase, it
 * flies along a cubic Bezier curve to the main character, then spawns a gathering effect, reports
 * score and time to ProcessManager.battleCheckProgress, and hands itself back to
 * ClientManager.efxMonsterDefeat through EndEffect.
 */
using UnityEngine;

public class EffectMonsterDefeat : MonoBehaviour {
	public enum Phases { None, Crystal, Trail }
	private Phases efxPhase = Phases.None;

	public GameObject crystalNode, trailNode;
	public AnimationCurve crystalBlend = new AnimationCurve();
	public AnimationCurve[] crystalBounce = new AnimationCurve[0];
	private float crystalFadeSpeed = 0.48f, crystalForce = 0.48f;
	
	/// <summary>
	/// In each of these, x is the phase's progress and y is its target; a phase ends once x reaches
	/// y, and y is set to 1 when the phase begins.
	/// </summary>
	private Vector2 crystalFade = Vector2.zero, trailFade = Vector2.zero;
	/// <summary>
	/// The crystal uses a start point and a peak point; the trail uses the four control points of
	/// the Bezier curve.
	/// </summary>
	private Vector3[] crystalFadePosition = { Vector3.zero, Vector3.zero }, trailFadePosition = { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
	private Quaternion[] crystalFadeRotation = { Quaternion.identity, Quaternion.identity };
	private Vector3 targetPosition = Vector3.zero, trailTangent = Vector3.zero;
	private int score, crystalCurveIndex;
	private float time, targetForce;
	
	// Use this for initialization
	void Start () {}

	public void StartEffect(int newScore, float newTime, Vector3 position){
		score = newScore;
		time = newTime;

		crystalFadePosition[0] = position;
		// Only x is taken from the incoming position; height is fixed at 0.15 and depth at 0.
		crystalFadePosition[0].y = 0.15f;
		crystalFadePosition[0].z = 0f;
		crystalFadePosition[1] = crystalFadePosition[0];
		// The peak is 0.8 to 1.2 units above the start, and the crystal slides to a depth between
		// -2 and 2 while it bounces.
		crystalFadePosition[1].y += Random.Range(0.8f, 1.2f);
		crystalFadePosition[1].z = Random.Range(-2f, 2f);
		transform.position = crystalFadePosition[0];

		crystalFadeRotation[1] = Quaternion.Euler(0f, Random.Range(0f, 180f), 0f);
		// The crystal starts upside down (180 degrees on x) and turns toward an upright pose with
		// a random yaw, blended through crystalBlend.
		crystalFadeRotation[0] = Quaternion.Euler(180f, Random.Range(0f, 180f), 0f);
		transform.rotation = crystalFadeRotation[0];

		crystalFade = Vector2.zero;
		trailFade = Vector2.zero;

		// The static index walks randomRangeSet and wraps after its 11 entries, so effects that
		// follow one another get different values. For example, 0.5 gives a fade speed of 0.72 and
		// a force of 3.7.
		randomRangeIndex ++;
		if(randomRangeIndex >= randomRangeSet.Length){
			randomRangeIndex = 0;
		}
		crystalFadeSpeed = Mathf.Lerp(0.64f, 0.8f, randomRangeSet[randomRangeIndex]);
		crystalForce = Mathf.Lerp(2.2f, 5.2f, randomRangeSet[randomRangeIndex]);

		// This alternates 0 and 1, so crystalBounce needs at least two curves.
		randomBounceIndex ++;
		if(randomBounceIndex > 1){
			randomBounceIndex = 0;
		}
		crystalCurveIndex = randomBounceIndex;

		gameObject.SetActive(true);
		crystalNode.SetActive(true);
		efxPhase = Phases.Crystal;
		// The target is set last; Update reads it to end the Crystal phase.
		crystalFade.y = 1f;
	}

	static int randomRangeIndex = 0;
	static readonly float[] randomRangeSet = { 0f, 0.3f, 0.6f, 0.9f, 0.2f, 0.5f, 0.8f, 0.1f, 0.4f, 0.7f, 1f };

	static int randomBounceIndex = 0;

	void OnEnable(){
	}

	public void EndEffect(){
		efxPhase = Phases.None;
		ClientManager.efxMonsterDefeat.Enqueue(gameObject);
		gameObject.SetActive(false);
		
		crystalNode.SetActive(false);
		trailNode.SetActive(false);
	}

	void OnDisable(){}
	
	void Update () {
		if(efxPhase == Phases.Crystal){
			crystalFade = MathX.Fade01(crystalFade, crystalFadeSpeed);
			targetPosition = crystalFadePosition[0];
			// One bounce-curve sample drives both the height blend and the sideways push.
			targetForce = crystalBounce[crystalCurveIndex].Evaluate(crystalFade.x);
			targetPosition.y = Mathf.Lerp(crystalFadePosition[0].y, crystalFadePosition[1].y, targetForce);
			// x is built from the current position each frame: a push of curve value times
			// crystalForce per second, plus a steady drift of 0.12 units per second.
			targetPosition.x = transform.position.x + (targetForce * Time.deltaTime * crystalForce) + (Time.deltaTime * 0.12f);
			targetPosition.z = Mathf.Lerp(crystalFadePosition[0].z, crystalFadePosition[1].z, crystalFade.x);
			transform.position = targetPosition;
			transform.rotation = Quaternion.Slerp(crystalFadeRotation[0], crystalFadeRotation[1], crystalBlend.Evaluate(crystalFade.x));
			// The crystal mesh turns a full circle per second about its local z axis.
			crystalNode.transform.localRotation *= Quaternion.Euler(0f, 0f, Time.deltaTime * 360f);
			if(crystalFade.x >= crystalFade.y){
				efxPhase = Phases.Trail;
				trailFade.y = 1f;
				
				// The trail starts where the crystal ended, and its first control point sits one
				// unit above that.
				trailFadePosition[0] = transform.position;
				trailFadePosition[1] = transform.position + Vector3.up;
				trailTangent = Vector3.up + (Vector3.right * Random.Range(0f, 2f));

				trailNode.SetActive(true);
				crystalNode.SetActive(false);
			}
		} else if(efxPhase == Phases.Trail){
			trailFade = MathX.Fade01(trailFade, 3.2f);
			// The end point is read again every frame, so the trail follows a moving character. p2
			// sits before it by trailTangent, which is up plus a random 0 to 2 units to the right.
			trailFadePosition[3] = ChaDirector.main.thisTransform.position + (Vector3.up * 0.6f);
			trailFadePosition[2] = trailFadePosition[3] + trailTangent;
			transform.position = CalculateBezierPoint(trailFade.x, trailFadePosition[0], trailFadePosition[1], trailFadePosition[2], trailFadePosition[3]);
			if(trailFade.x >= trailFade.y){
				// On arrival, the gathering effect lives for 2.2 seconds. The score is reported
				// before EndEffect returns this object to the queue.
				ClientManager.chaEfxPools_GatheringCrystal.UseObj(ChaDirector.main.thisTransform.position, Quaternion.identity, 2.2f);
				ProcessManager.battleCheckProgress(false, score, time);
				EndEffect();
			}
		}
	}

	/// <summary>
	/// This is the Bernstein form of a cubic Bezier curve: t = 0 gives p0 and t = 1 gives p3. At t
	/// = 0.5 the weights are 1/8, 3/8, 3/8 and 1/8.
	/// </summary>
	private Vector3 CalculateBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3){
		float inverseT = 1 - t;
		float inverseTSqrd = inverseT * inverseT;
		float tSqrd = t * t;
		float inverseTCubed = inverseTSqrd * inverseT;
		float tCubed = tSqrd * t;

		Vector3 fLerp = (inverseTCubed * p0);
		fLerp += 3f * inverseTSqrd * t * p1;
		fLerp += 3f * inverseT * tSqrd * p2;
		fLerp += tCubed * p3;
		
		return fLerp;
	}
} // class
