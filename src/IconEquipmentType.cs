/// <summary>
/// Selects the equipment icon frame whose index equals the equipment type's numeric value.
/// </summary>
public class IconEquipmentType : ToggleImage {
    public void SetEquipmentIconIndex(EQUIPMENT_TYPE type) {
        SetIndex((int)type);
    }
}
