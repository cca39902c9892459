/// <summary>
/// Decides item drops per call: a countdown set to a random gap must run out before anything drops.
/// When it does, a stack or bomb is picked under per-cycle caps, and the counts reset once both
/// caps are met. Init must run first to set the gap range and caps for the chosen character. Slot 0
/// of the table is the empty "no item" result.
/// </summary>
public class ItemSpawn
{
	private static ITEM_INFO[] _items = new ITEM_INFO[]
	{
		default(ITEM_INFO),
		new ITEM_INFO() { Type = DROP_ITEM.Stack, Value = 10 },
		new ITEM_INFO() { Type = DROP_ITEM.Bomb,  Value = 50 }
	};

	private static int _itemDropMin = 0;
	private static int _itemDropMax = 0;
	private static int _itemDropChance = 0;
	
	private static int _bombItemCount = 0;
	private static int _stackItemCount = 0;

    private static int _bombItemMaxCount = 0;
    private static int _stackItemMaxCount = 0;
	
	private static void SetItemDropChance()
	{
		// The integer Range excludes its maximum, so the defaults give gaps of 6, 7 or 8 calls.
		_itemDropChance = UnityEngine.Random.Range(_itemDropMin, _itemDropMax);
	}
	
	// specific
	public static void Init(CHARACTER_TYPE character)
	{
		_itemDropMin = 6;
		_itemDropMax = 9;

		_bombItemCount = 0;
		_stackItemCount = 0;
		
		_bombItemMaxCount = 1;
        _stackItemMaxCount = 2;

        if(character == CHARACTER_TYPE.Alchemist)
        {
            _itemDropMin = 5;
            _itemDropMax = 8;
        }
        else if(character == CHARACTER_TYPE.Launcher)
        {
            // A Launcher gets up to 3 stacks and 2 bombs per cycle instead of 2 and 1.
            _stackItemMaxCount = 3;
            _bombItemMaxCount = 2;
        }

		SetItemDropChance();
	}
	
	public static ITEM_INFO GetItem()
	{
		// Pre-decrement: with a gap of 6, calls 1 to 5 return empty and the 6th drops an item.
		if(--_itemDropChance > 0)
		{
			return _items[0];
		}
		
		SetItemDropChance();

        // Yields 1 (stack) or 2 (bomb). The index is also cast to DROP_ITEM below, so the table
        // order is tied to that enum's values.
        int randomIndex = UnityEngine.Random.Range(1, 3);

        // Once the bomb cap is reached, only stacks can drop until the cycle resets.
        if(_bombItemCount >= _bombItemMaxCount)
        {
            randomIndex = 1;
        }
        else if(_bombItemCount < _bombItemMaxCount && _stackItemCount == _stackItemMaxCount)
        {
            randomIndex = 2;
        }

        switch((DROP_ITEM)randomIndex)
        {
            case DROP_ITEM.Stack:
                _stackItemCount++;
                break;
            case DROP_ITEM.Bomb:
                _bombItemCount++;
                break;
        }

        // With the default caps, each cycle gives 2 stacks and 1 bomb in random order, and the
        // next cycle then starts from zero.
        if(_bombItemCount == _bombItemMaxCount && _stackItemCount == _stackItemMaxCount)
        {
            _bombItemCount = 0;
            _stackItemCount = 0;
        }
        return _items[randomIndex];
    }
}
