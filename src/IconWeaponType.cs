/// <summary>
/// Selects the weapon icon frame whose index equals the weapon type's numeric value.
/// </summary>
public class IconWeaponType : ToggleImage {
	public void SetWeaponIconIndex(WeaponParameter.TYPE type ) {
        SetIndex( (int)type );
    }
}
