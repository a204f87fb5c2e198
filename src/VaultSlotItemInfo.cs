/*
 * Data for one vault cell: a slot state plus an optional container and slot, set through the
 * constructor and setters. VaultSlotItem copies all three fields when it initializes.
 */
using Jalrivia.GameSystem;
using Jalrivia.Shared.GameAPIService.InventoryAPI;

public class VaultSlotItemInfo
{
    public enum VaultSlotState
    {
        SlotLock,
        SlotUnlock,
        SlotEmpty,
        ChestLock,
        ChestUnlock
    }

    public VaultSlotState State;
    public ContainerInfo Container;
    public SlotInventoryItem Slot;

    public VaultSlotItemInfo(VaultSlotState state)
    {
        this.State = state;
    }

    public void SetState(VaultSlotState state)
    {
        this.State = state;
    }

    public void SetContainer(ContainerInfo container)
    {
        this.Container = container;
    }

    public void SetSlot(SlotInventoryItem slot)
    {
        this.Slot = slot;
    }
}
