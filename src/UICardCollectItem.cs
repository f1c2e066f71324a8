/// <summary>
/// An entry of the card collection screens; the card-choosing window takes its card-group view
/// from here.
/// </summary>
public static class UICardCollectItem
{
    /// <summary>
    /// View of one of the player's card groups, as the card-choosing window holds it; made from
    /// the UserCardGroup it shows.
    /// </summary>
    public class UserCardGroupDataManager
    {
        private readonly UserCardGroup m_group;

        private UserCardGroupDataManager(UserCardGroup group)
        {
            m_group = group;
        }

        public static implicit operator UserCardGroupDataManager(UserCardGroup group)
        {
            return group == null ? null : new UserCardGroupDataManager(group);
        }
    }
}
