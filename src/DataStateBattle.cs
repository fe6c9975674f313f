/*
 * Serializable battle record packed into a four-int array, unpacked into a named Parameter by
 * getParameter and repacked by setParameter.
 */
using System;

[Serializable]
public class DataStateBattle
{
	/// <summary>
	/// Layout is Play, Score, Time, Wave at indexes 0 to 3.
	/// </summary>
	public int[] data = new int[4];

	public DataStateBattle.Parameter getParameter()
	{
		return new DataStateBattle.Parameter
		{
			Play = this.data[0],
			Score = this.data[1],
			Time = this.data[2],
			Wave = this.data[3]
		};
	}

	public void setParameter(DataStateBattle.Parameter p)
	{
		this.data = new int[]
		{
			p.Play,
			p.Score,
			p.Time,
			p.Wave
		};
	}

	public class Parameter
	{
		public int Play;

		public int Score;

		public int Time;

		public int Wave;
	}
}
