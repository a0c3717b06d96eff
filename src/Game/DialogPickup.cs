/*
 * The weapon pickup panel. ShowPanel opens it with the weapon's name and holds move input until HidePanel closes
 * it; its buttons call PlayerVehicleController.CallbackPickupWeapon(side) and CallbackDiscardWeapon().
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class DialogPickup : MonoBehaviour
    {
        public Text weaponNameText;

        public void ShowPanel(Weapon wpn)
        {
            weaponNameText.text = wpn.weaponName;
            gameObject.SetActive(true);
            UIManager.instance.acceptMoveInput = false;
        }

        public void HidePanel()
        {
            gameObject.SetActive(false);
            UIManager.instance.acceptMoveInput = true;
        }
    }
}
