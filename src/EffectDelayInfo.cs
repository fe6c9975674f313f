/*
 * Counts down to a given time on a material-driven number display. Every 0.25 s it writes one
 * shader vector for each of six digit slots and destroys the object once the count goes negative.
 */
using UnityEngine;

public class EffectDelayInfo : MonoBehaviour
{
    private float endTimeSync;
    private Renderer ren;
    private int currentNumber = -1;

    public void StartInfo(int endTime)
    {
        endTimeSync = endTime;
        ren = this.GetComponent<Renderer>();
        InvokeRepeating("updateInfoNumber", 0, 0.25f);
    }

    void updateInfoNumber()
    {
        // For example, with endTime 12 and Time.time 9.3 the count is ceil(2.7) = 3. The count
        // first becomes -1 one full second after endTime.
        currentNumber = Mathf.CeilToInt(endTimeSync - Time.time);
        if(currentNumber >= 0){
            string numStr = currentNumber.ToString();
            Vector4 damageNumberDefault = new Vector4(0, 0, 1, 0);
            // Six slots are written on every tick; the slots past the last digit get Vector4.zero.
            for (int i = 0; i < 6; i++)
            {
                if (i < numStr.Length)
                {
                    int number = MathX.numberSplit(i, currentNumber);
                    // x is the digit times 0.1, and y comes from Effect.damagePointOffset for that
                    // digit.
                    damageNumberDefault.x = number * 0.1f;
                    damageNumberDefault.y = Effect.damagePointOffset[number];
                    ren.material.SetVector(Client.shaPropId_NumFactorDamage[i], damageNumberDefault);
                }
                else
                {
                    ren.material.SetVector(Client.shaPropId_NumFactorDamage[i], Vector4.zero);
                }
            }
        }else{
            Destroy(gameObject);
        }
    }
}
