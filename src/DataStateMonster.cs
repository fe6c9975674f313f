/// <summary>
/// Runtime monster stats, not serializable; Damageable holds only while Hp is above 0, and a shared
/// 3-second UnhurtDuration sits beside a per-instance UnhurtEndTime.
/// </summary>
public class DataStateMonster
{
	public bool isBoss;

	public int Level;

	public int Hp;

	public int HpMax;

	public int Attack;

	public int Defence;

	public int baseId = -1;

	public int DamagedTime;

	public static readonly float UnhurtDuration = 3f;

	public float UnhurtEndTime;

	public bool Damageable()
	{
		return this.Hp > 0;
	}
}
