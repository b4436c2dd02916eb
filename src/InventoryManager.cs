using System.Collections.Generic;
using UnityEngine;

public class InventoryManager : MonoBehaviour
{
    public static InventoryManager Instance;
    public List<ItemType> Items = new List<ItemType>();
    [SerializeField]
    private Transform ItemHolder;

    private void Awake()
    {
        Instance = this;
    }

    public void EquipItem(Item item)
    {
        Items.Add(item.itemtype);
        Instantiate(item.ItemModel, ItemHolder);
        item.EquipItemAbility();
    }
}
