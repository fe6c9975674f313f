using UnityEngine;

/// <summary>
/// 怪兽侦测器，简易用。
/// </summary>
[AddComponentMenu("BlastBreaker/Unit/Monster/Detecter")]
public class MonDetecter : MonoBehaviour
{
    /// <summary>
    /// 检测间隔计时器
    /// </summary>
    public IntervalX interval = new IntervalX(0.1f);

    public MonStats monstats;

    public MonDirector monDir;

    // Use this for initialization
    private void Start()
    {

    }

    // Update is called once per frame
    private void FixedUpdate()
    {
        // Detection runs at most every 0.1 seconds of game time, not every physics step.
        if (interval.Check(Time.time))
        {
            UpdateTarget();
        }
    }


    // Update is called once per frame
    private void Update()
    {


    }


    /// <summary>
    /// 检测特定范围内的目标。
    /// 
    /// 只检测角色，暂时只有一个目标ChaDirector.main;
    /// </summary>
    public void UpdateTarget()
    {
        if (ChaDirector.main != null)
        {
            // Compares squared distances with the range widened by 3: DetectRange 5 accepts up to
            // 64, that is 8 units.
            if ((ChaDirector.main.transform.position - transform.position).sqrMagnitude <= ((monstats.DetectRange + 3) * (monstats.DetectRange + 3)))
            {
                // The Contains checks keep the player listed at most once.
                if (monstats.DetectPlayer.Contains(ChaDirector.main) == false)
                    monstats.DetectPlayer.Add(ChaDirector.main);
            }
            else
            {
                if (monstats.DetectPlayer.Contains(ChaDirector.main) == true)
                    monstats.DetectPlayer.Remove(ChaDirector.main);
            }
        }
    }

}
