/// <summary>
/// A node of the AI path graph.
/// </summary>
public class aiPathNode
{
}
