/*
 * Result of creating a group, giving the new group's GroupId.
 */
namespace Facebook.Unity
{
    public interface IGroupCreateResult : IResult
    {
        string GroupId { get; }
    }
}
