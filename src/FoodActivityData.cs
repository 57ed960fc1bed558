/// <summary>
/// The food owned: bought by quantity and used up one by one as the character eats.
/// </summary>
public class FoodActivityData : ActivityData
{
    public override void Purchase(string itemId, int quantity)
    {
        if (!string.IsNullOrEmpty(itemId) && quantity > 0)
        {
            m_Purchased[itemId] = QuantityOwned(itemId) + quantity;
        }
    }

    public void UseFoodItem(string itemId, int quantity)
    {
        int left = QuantityOwned(itemId) - quantity;

        if (left > 0)
        {
            m_Purchased[itemId] = left;
        }
        else if (itemId != null)
        {
            m_Purchased.Remove(itemId);
        }
    }

    public int FoodItemQuantityOwned(string itemId)
    {
        return QuantityOwned(itemId);
    }

    public bool IsSelected(eFoodId foodId, eCharacterId characterId)
    {
        return foodId != null && base.IsSelected((string)foodId, characterId);
    }
}
