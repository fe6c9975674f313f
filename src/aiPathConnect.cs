/// <summary>
/// The links of an AI path node: the edges leaving it and the nodes it reaches, each with the
/// direction it lies in.
/// </summary>
public class aiPathConnect
{
	public class Edges
	{
		public aiPathEdge data;
	}

	public class Nodes
	{
		public aiPathNode data;
		public int dir;
	}
}
