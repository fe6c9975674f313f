/// <summary>
/// Pairs a name with an integer token; both fields are public.
/// </summary>
public class StoreToken
{
    public string name;
    public int token;
}
