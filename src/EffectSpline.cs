/*
 * Generates a set of animated line-renderer splines as children of this object and keeps them
 * moving, optionally looping and regenerating them. Start calls CreateEffect, which reads
 * SplineSet, builds Amount children each with a LineRenderer, sampled spline points and its own
 * material copy, and stores a start value and a speed per line. Update advances those values and
 * writes them to each material; with loopGenSpline it tears the set down and builds a new one at
 * random intervals. StartEffectX lets other code switch the effect on or off, creating or clearing
 * lines to match.
 */
using UnityEngine;

public class EffectSpline : MonoBehaviour
{
    public Material SplineMaterial;
	[HideInInspector]
	public Vector2 RandomRange;
	Vector3[] SamplerPos;
	bool StartEffect = false;

	/// <summary>
	/// Update checks the same flag, so setting false also stops the per-frame progress writes.
	/// </summary>
	public bool StartEffectX{
		get{ return StartEffect;}
		set{
			StartEffect 	=	value;
			if (StartEffect) {
				CreateEffect ();
			} else {
				ClearEffect ();
			}
		}
	}

	public SplineSetting SplineSet;

    GameObject[] SplineObj;
    LineRenderer[] SplineRenderer;
	/// <summary>
	/// Kept so ClearEffect can destroy the per-line material copies, which destroying the child
	/// objects does not free.
	/// </summary>
	Material[] SplineMats;
	float[] val;

	float[] Speed;

	/// <summary>
	/// Time.time of the latest CreateEffect, which Update measures the regeneration interval from.
	/// </summary>
	float lastCreateSpi;

    /// <summary>
    /// Serializable so the settings can be edited on the component; the parameterless constructor
    /// supplies the Small preset, and each Vector2 below is a min and max for Random.Range.
    /// </summary>
    [System.Serializable]
    public class SplineSetting
    {
        public enum SplineTypes
        {
            Small,
            Medium,
            Large
        }

        public float Scale;
        public float LineWidthStart;
        public float LineWidthEnd;
        public float Height;
        public int Segment;
        public int Amount;
        public bool loop;
        public bool loopGenSpline;
        public bool useWorldSpace = true;
        public Vector2 originPos = Vector2.zero;
        public Vector2 nextRandomRange = Vector2.one;
        public Vector2 RandomSpeed = Vector2.one;
        /// <summary>
        /// Starting progress range; the default 0 to -0.5 lets a line wait up to half a second at
        /// speed 1 before it starts moving.
        /// </summary>
        public Vector2 RandomOffsetPos = new Vector2(0, -0.5f);
        /// <summary>
        /// Seconds between regenerations when loopGenSpline is set.
        /// </summary>
        public Vector2 RandomNextGen = Vector2.one * 2;

        public SplineSetting()
        {
            Scale = 6.8f;
            LineWidthStart = 0.04f;
            LineWidthEnd = 0.04f;
            Height = 1.5f;
            Segment = 3;
            Amount = 3;
        }

        public SplineSetting(SplineTypes newType)
        {
            switch (newType)
            {
                case SplineTypes.Small:
                    {
                        Scale = 6.8f;
                        LineWidthStart = 0.04f;
                        LineWidthEnd = 0.04f;
                        Height = 1.5f;
                        Segment = 3;
                        Amount = 3;
                        break;
                    }
                case SplineTypes.Medium:
                    {
                        Scale = 6;
                        LineWidthStart = 0.06f;
                        LineWidthEnd = 0.06f;
                        Height = 1.8f;
                        Segment = 4;
                        Amount = 5;
                        break;
                    }
                case SplineTypes.Large:
                    {
                        Scale = 4.5f;
                        LineWidthStart = 0.08f;
                        LineWidthEnd = 0.08f;
                        Height = 2.0f;
                        Segment = 4;
                        Amount = 7;
                        break;
                    }
                default: break;
            }

        }
    }

    [HideInInspector]
    public float Height = 2f;
    [HideInInspector]
    public int Segment = 3;
    [HideInInspector]
    public int Sampler = 24;

    // Use this for initialization
    void Start ()
    {

		CreateEffect ();


	}
    // Update is called once per frame
    void Update()
    {
		if (StartEffect) {
			for (int i = 0; i < SplineRenderer.Length; i++) {
				// Negative values are left alone until they pass zero, so the start offset acts as
				// a delay; after that loop wraps (1.2 becomes 0.2) and otherwise the value holds
				// at 1.
				val [i] += Time.deltaTime * Speed [i];
				if (val [i] > 0) {
					if (SplineSet.loop) {
						val[i] = Mathf.Repeat (val [i], 1.0f);
					} else {
						val [i] = Mathf.Clamp01 (val [i]);
					}
				}
				SplineRenderer [i].material.SetFloat (Client.shaPropId_Move, val [i]);
			}
		}

		if (StartEffect && SplineSet.loopGenSpline) {
			// The threshold is drawn again every frame, so regeneration happens on the first frame
			// whose elapsed time beats that frame's draw.
			if (Time.time - lastCreateSpi > Random.Range (SplineSet.RandomNextGen.x, SplineSet.RandomNextGen.y)) {
				// Clearing first keeps child objects and material copies from piling up across
				// regenerations.
				ClearEffect ();
				CreateEffect ();
			}
		}
    }

	public void CreateEffect(){
		lastCreateSpi = Time.time;

		Height 		= SplineSet.Height;
		Segment = SplineSet.Segment;

		RandomRange = SplineSet.nextRandomRange;

		SplineObj = new GameObject[SplineSet.Amount];
		SplineRenderer 		= new LineRenderer[SplineSet.Amount];
		SplineMats = new Material[SplineSet.Amount];

		Speed  = new float[SplineSet.Amount];
		val   = new float[SplineSet.Amount];

		for (int i = 0; i < SplineSet.Amount; i++) {
			SplineObj [i] = new GameObject ("Spline " + i);
			val [i] = Random.Range(SplineSet.RandomOffsetPos.x,SplineSet.RandomOffsetPos.y);

			SplineObj [i].transform.parent 				= this.transform;
			SplineObj [i].transform.localPosition 		= Vector3.zero;
			SplineObj [i].transform.localRotation 		= Quaternion.identity;

			SplineRenderer [i] 							= SplineObj [i].AddComponent (typeof(LineRenderer)) as LineRenderer;

			// Each line starts at a random offset whose length lies in originPos; the default
			// originPos of zero puts every line at the child's local origin.
			Vector3 randomOrigin = VectorX.ClampYtoZero(Random.onUnitSphere) * Random.Range(SplineSet.originPos.x,SplineSet.originPos.y);
		
			// Height varies per line, e.g. Small's 1.5 gives 1.125 to 1.65.
			SamplerPos = Effect.CreateSpline (randomOrigin, Height * Random.Range (0.75f, 1.1f), Segment, Sampler, RandomRange);

			SplineRenderer [i].SetVertexCount (SamplerPos.Length);
			for (int p = 0; p < SamplerPos.Length; p++) {

				SplineRenderer [i].useWorldSpace = SplineSet.useWorldSpace;

				// In world space the points are converted from the child's local space once, so
				// they stay where they were placed if this object moves later; otherwise they
				// follow the child.
				if(SplineSet.useWorldSpace ){
					SplineRenderer [i].SetPosition (p, SplineObj[i].transform.TransformPoint( SamplerPos [p]) );
				}else{
					SplineRenderer [i].SetPosition (p, SamplerPos [p]);}
			}

			// Stored so ClearEffect can destroy it later.
			SplineMats [i] = new Material (SplineMaterial);
			SplineRenderer [i].material = SplineMats [i];
			SplineRenderer [i].SetWidth (SplineSet.LineWidthStart, SplineSet.LineWidthEnd);

			SplineRenderer [i].material.SetFloat (Client.shaPropId_Scale, SplineSet.Scale);

			Speed [i] = Random.Range (SplineSet.RandomSpeed.x, SplineSet.RandomSpeed.y);
		}

		StartEffect = true;
	}

	/// <summary>
	/// Builds a frozen copy of the current settings under a new root at this object's pose, with no
	/// material, progress or speed. It reuses the SplineObj and SplineRenderer arrays, so a later
	/// ClearEffect targets these static lines.
	/// </summary>
	[ContextMenu("Create Spline (Static) ")]
	public void CreateStaticEfx(){
		GameObject staticEfx = new GameObject ("static spline");
		staticEfx.transform.position = this.transform.position;
		staticEfx.transform.rotation = this.transform.rotation;

		SplineObj = new GameObject[SplineSet.Amount];
		SplineRenderer  = new LineRenderer[SplineSet.Amount];

		for (int i = 0; i < SplineSet.Amount; i++) {
			SplineObj[i] 	= new GameObject("Spline "+i);
			SplineObj[i].transform.parent = staticEfx.transform;
			SplineObj[i].transform.localPosition = Vector3.zero;
			SplineObj[i].transform.localRotation = Quaternion.identity;
			SplineRenderer[i] = SplineObj[i].AddComponent( typeof (LineRenderer)) as LineRenderer;

			Vector3 randomOrigin = VectorX.ClampYtoZero(Random.onUnitSphere) * Random.Range(SplineSet.originPos.x,SplineSet.originPos.y);
			SamplerPos = Effect.CreateSpline(randomOrigin, SplineSet.Height * Random.Range(0.75f,1.1f), SplineSet.Segment, Sampler, SplineSet.nextRandomRange);

            SplineRenderer[i].SetWidth(SplineSet.LineWidthStart, SplineSet.LineWidthEnd);

            SplineRenderer[i].SetVertexCount(SamplerPos.Length);
			for (int p = 0; p < SamplerPos.Length; p++) {

                SplineRenderer [i].useWorldSpace = SplineSet.useWorldSpace;

                  if (SplineSet.useWorldSpace) {
                    SplineRenderer[i].SetPosition(p, SplineObj[i].transform.TransformPoint(SamplerPos[p]));
                } else {
                    SplineRenderer[i].SetPosition(p, SamplerPos[p]);
                }


            }

        }


	}

	/// <summary>
	/// Destroys the children, then the material copies; SplineMats is nulled so a repeated call
	/// skips the materials.
	/// </summary>
	public void ClearEffect(){
		for (int i = 0; i < SplineObj.Length; i++) {
			Destroy (SplineObj [i]);
		}
		if (SplineMats != null) {
			for (int i = 0; i < SplineMats.Length; i++) {
				Destroy (SplineMats [i]);
			}
			SplineMats = null;
		}
	}


}
