/*
 * A purchasable field whose unlocked state is stored per save slot as the existence of a
 * preference key. The answer is cached together with the slot it was read for.
 */
using UnityEngine;
 
public class FarmField : Inapp
{
	public int index = 1;
	[System.NonSerialized]
	int _cachedSlot = -1;
	[System.NonSerialized]
	bool _cacheValue;
	bool isUnlocked;
	public bool IsUnlocked
    {
        get
        {
            // Without a GameController every field counts as unlocked.
            if (GameController.getInstance() == null)
            {
                return true;
            }
            // The cache is valid only for the slot it was filled in; switching slots forces a
            // fresh key check.
            if (_cachedSlot == GameController.getInstance().currentSlot)
            {
                return _cacheValue;
            }
            else if (MGPlayerPrefs.HasKey("Field_" + index + "_" + GameController.getInstance().currentSlot))
            {
                _cacheValue = true;
                _cachedSlot = GameController.getInstance().currentSlot;
            }
            else
            {
                _cacheValue = false;
                _cachedSlot = GameController.getInstance().currentSlot;
            }
            return _cacheValue;
        }
        set
        {
            isUnlocked = value;
            _cacheValue = isUnlocked;
            _cachedSlot = GameController.getInstance().currentSlot;
            // The stored 1 is never read back; only the key's presence marks the field unlocked.
            MGPlayerPrefs.SetInt("Field_" + index + "_" + GameController.getInstance().currentSlot, 1);
        }
    }


}
