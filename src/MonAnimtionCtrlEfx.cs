/*
 * Plays timed material and particle effects tied to the clips of a MonAnimation component. Each
 * FixedUpdate compares the current clip name with the previous one. On a change, every
 * CtrlMaterial and CtrlParticle whose AnimName equals the new clip is started as a coroutine on
 * this component, given that clip's AnimationState. callCtrlEfx does the same for any named clip
 * on demand. Material lists are filled once in Start, before any effect can play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MonAnimtionCtrlEfx : MonoBehaviour {

    
    public MonAnimation monAnim = null;

    public string Clip;
    public string ClipPrev;

    public List<CtrlMaterial> CtrlMats;

    public List<CtrlParticle> CtrlPars;
    
	// Use this for initialization
	void Start () {
        monAnim = transform.GetComponent<MonAnimation>();
        CtrlMats.ForEach(c => c.getMat(monAnim));
	}
	
	// Update is called once per frame
	void Update () {
	}

    void FixedUpdate()
    {
        // Clip still holds the last step's name here, so effects fire once per clip change rather
        // than every step. Replaying the same clip with no other clip in between does not
        // retrigger them.
        ClipPrev = Clip;
        Clip = monAnim.currentClip;

        if (Clip != ClipPrev)
        {
            checkAllCtrl();
        }
    }

    public void checkAllCtrl()
    {
        CtrlMats.ForEach(ctrl => { if (ctrl.check(Clip)) { StartCoroutine(ctrl.play(monAnim.myAnimation[Clip])); } });
        CtrlPars.ForEach(Par => { if (Par.check(Clip)) { StartCoroutine(Par.play(monAnim.myAnimation[Clip])); } });
    }

    public void callCtrlEfx(string s)
    {
        CtrlMats.ForEach(ctrl => { if (ctrl.check(s)) { StartCoroutine(ctrl.play(monAnim.myAnimation[s])); } });
        CtrlPars.ForEach(Par => { if (Par.check(s)) { StartCoroutine(Par.play(monAnim.myAnimation[s])); } });
    }

    [System.Serializable]
    public class CtrlEfx
    {
        public string AnimName;
        public float StartTime = 0;
        /// <summary>
        /// Time into the clip when a material effect starts; it is subtracted from StartTime to get
        /// the remaining delay.
        /// </summary>
        protected float playedTime = 0;


        public virtual IEnumerator play(AnimationState anim)
        {
            return null;
        }

        public bool check(string currentAnim)
        {
            return currentAnim == AnimName;
        }
    }

    [System.Serializable]
    public class CtrlMaterial : CtrlEfx
    {

        public MonAnimation monAnim;
        
        
        public string ParameterName;
        public List<Material> mat;
        public List<Transform> trans;

        public bool getMatFromObj = true;
        public bool useMainMat = false;
        public bool useCoreMat = false;

        public bool useOverallAlpha = false;
        public bool useMainMatNoise = false;
        
        public bool useColorField = false;

        public float endTime = 2;

        public Color TargetColor;
        public AnimationCurve blendCurve;
        private float tempVal=0;
        private int runId = 0;

        public void getMat(MonAnimation monAnim)
        {


            

            this.monAnim = monAnim;
            if (getMatFromObj)
            {
                // Each transform's Renderer material is added to mat. A second call to getMat
                // would add every material again.
                trans.ForEach(tr => mat.Add(tr.GetComponent<Renderer>().material));
            }

            if (useMainMat)
            {
                mat.Add(monAnim.monDirector.monCustom.monMaterial);
            }

            if (useCoreMat)
            {
                mat.Add(monAnim.monDirector.monCustom.monCoreMaterial);
            }
            
        }
       

        public override IEnumerator play(AnimationState anim)
        {


            playedTime = anim.time;
            // For example, StartTime 1.5 with the clip at 0.5 waits 1 second. With the clip at 2,
            // ct is -0.5, so the blend begins 0.5 seconds into the curve.
            float ct = StartTime - playedTime;
            if (ct > 0)
            {
                yield return new WaitForSeconds(ct);
            }


            // Each new play bumps runId. An older coroutine then sees run != runId, leaves its
            // loop and exits without the final write, so only the latest run drives the materials.
            int run = ++runId;
            bool currentBlending = true;
            float t = (ct < 0) ? -ct : 0;


            Dictionary<Material, Color> startColor = new Dictionary<Material, Color>();
            // Start colours are stored only in colour mode and looked up per material in
            // ChangeMat. A material listed twice makes Dictionary.Add throw.
            mat.ForEach(m => { if (useColorField) { startColor.Add(m, m.GetColor(ParameterName)); } });


            while (currentBlending && run == runId)
            {
                tempVal = blendCurve.Evaluate(t);

                ChangeMat(startColor, tempVal);

                yield return new WaitForFixedUpdate();
                t += Time.fixedDeltaTime;
                // t grows by the fixed timestep, so the curve is sampled from the start offset up
                // to endTime.
                currentBlending = (t < endTime);
            }

            if (run != runId) yield break;

            // The last curve key's value is applied after the loop, so the materials settle on it
            // even though the final loop step sampled a slightly earlier time.
            tempVal = blendCurve.keys[blendCurve.keys.Length - 1].value;

            ChangeMat(startColor, tempVal);
           

        }

        private void ChangeMat(Dictionary<Material, Color> startColor, float val)
        {
            if (useColorField)
            {
                // The curve value blends each stored start colour toward TargetColor: 0 keeps the
                // start and 1 gives TargetColor.
                mat.ForEach(m => m.SetColor(ParameterName, Color.Lerp(startColor[m], TargetColor, val)));
            }
            else
            {
                // Without colour mode, the raw curve value is written to the float property
                // instead.
                mat.ForEach(m => m.SetFloat(ParameterName, val));
            }

            if (useOverallAlpha)
            {
                monAnim.monDirector.monEffect.extAlpha = val;
            }
            if (useMainMatNoise)
            {
                monAnim.monDirector.monEffect.extNoise = val;
            }
        }


    }

    [System.Serializable]
    public class CtrlParticle : CtrlEfx
    {
        
        public List<ParticleSystem> ParticleSys;

        public bool clearOldEfx = false;

        public override IEnumerator play(AnimationState anim)
        {
            

            // The systems are deactivated first, so activating them after the delay starts the
            // effect again even if they were already active.
            ParticleSys.ForEach(pr => pr.gameObject.SetActive(false));

            if (clearOldEfx)
            {
            }

            float ct = StartTime - playedTime;

            // Negative delays are clamped to zero, so a late start activates the particles without
            // a timed wait.
            yield return new WaitForSeconds((ct > 0) ? ct : 0);

            ParticleSys.ForEach(pr => pr.gameObject.SetActive(true));

           
        }
    }

}
