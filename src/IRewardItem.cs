/// <summary>
/// Something that gives the player a reward: the kind of item, its name and how many.
/// </summary>
public interface IRewardItem
{
	ITEM_TYPE GetRewardType();

	string GetRewardName();

	int GetRewardQuantity();
}
