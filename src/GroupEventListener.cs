/// <summary>
/// Told by GroupManager when the group changes.
/// </summary>
public interface GroupEventListener
{
    void onGroupUpdated(GroupManager groupManager);
}
