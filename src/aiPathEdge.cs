/// <summary>
/// An edge of the AI path graph.
/// </summary>
public class aiPathEdge
{
}
