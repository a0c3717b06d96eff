/*
 * Drives the on-screen HUD. UIManager is a singleton whose sliders, images and texts are assigned
 * in the inspector, and game code pushes new values into them through its methods, addressing
 * armor and weapon slots by index. UIFlash and UITextFlash are small per-element components that
 * store only a deadline timestamp set by Flash and recompute alpha every frame from it, so calling
 * Flash again simply restarts the fade. Weapon recharge fill is handed to UICharge, which drops
 * instantly but rises gradually. The selected field records the last entity passed to the
 * target-display methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game {
    /// <summary>
    /// Fades an Image from flashAlpha to invisible over flashDur after Flash, or holds it fully
    /// opaque while highlighted. A flash takes precedence and clears the highlight, so the
    /// highlight must be set again after a flash to reappear.
    /// </summary>
    public class UIFlash : MonoBehaviour {
        private const float flashDur = 2.0f;
        private const float flashAlpha = 0.7f;
        private const float highlightAlpha = 1.0f;
        private float flashTime = 0.0f;
        private Image image;
        private bool flashing = false;
        private bool highlight = false;
        void Start() {
            image = GetComponent<Image>();
            Color color = image.color;
            color.a = 0.0f;
        }

        // Update is called once per frame
        void Update() {
            Color color = image.color;
            if (flashing) {
                if (Time.time > flashTime) {
                    flashing = false;
                    color.a = 0.0f;
                } else {
                    // The fade is linear on the remaining time: 1 second after Flash the alpha is
                    // 0.7 * 1 / 2 = 0.35.
                    color.a = flashAlpha * (flashTime - Time.time) / flashDur;
                }
                highlight = false;
                image.color = color;
            } else if (highlight) {
                color.a = highlightAlpha;
            } else {
                color.a = 0.0f;
            }
            image.color = color;
        }

        public void Flash() {
            flashTime = Time.time + flashDur;
            flashing = true;
        }

        public void SetHighlight(bool on) {
            highlight = on;
        }
    }

    /// <summary>
    /// Keeps a Text at half alpha and briefly raises it to full after Flash. Before any flash,
    /// flashTime is zero, so the clamp yields zero and the text rests at 0.5.
    /// </summary>
    public class UITextFlash : MonoBehaviour {
        private const float flashDur = 2.0f;
        private const float restAlpha = 0.5f;
        private float flashTime = 0.0f;
        private Text text;
        void Start() {
            text = GetComponent<Text>();
        }

        // Full strength when flashed, fading back to the resting alpha so the text stays readable
        void Update() {
            Color color = text.color;
            // One second after Flash this gives 0.5 + 0.5 * 0.5 = 0.75. Once the deadline passes,
            // the clamp holds it at 0.5.
            color.a = restAlpha + (1.0f - restAlpha) * Mathf.Clamp01((flashTime - Time.time) / flashDur);
            text.color = color;
        }

        public void Flash() {
            flashTime = Time.time + flashDur;
        }
    }

    public class UIManager : MonoBehaviour {
        private const int speedMultiplier = 20;
        // Singleton
        public static UIManager instance = null;

        // Vehicle UI
        public Slider healthBar;
        public Text healthText;
        public UIFlash healthHighlight;
        public Image gripPositiveBar;
        public Image gripNegativeBar;
        public UIFlash gripHighlight;
        public Text speedText;
        public Text speedActionText;
        public UIFlash speedHighlight;
        public Image[] mphPanel = new Image[5];
        private Color mphColor;

        // Armor
        public Image[] armorBar = new Image[4];
        public Text[] armorText = new Text[4];
        public UIFlash[] armorHighlight = new UIFlash[4];

        // Weapons
        public Image[] weaponIcon = new Image[4];
        public UICharge[] weaponRecharge = new UICharge[4];
        public UIFlash[] weaponHighlight = new UIFlash[4];

        // Misc
        public UIFlash bloodCurtain;
        public Text hintText;
        public UITextFlash hintHighlight;
        public Transform cursorObj;
        public bool showCursor = true;
        public bool showSelect = false;
        public Transform selectObj;
        public DialogPickup dialogPickup;

        // Target UI
        public Slider targetHealthBar;
        public Text targetNameText;
        [HideInInspector]
        public Entity selected;

        [HideInInspector]
        public bool acceptMoveInput = true;

        /// <summary>
        /// Only the first instance becomes the singleton; later ones stay active but are never
        /// reached through instance. Missing hookups are only logged. mphPanel[0] must be assigned,
        /// because its color is cached as the default that SetTurn restores.
        /// </summary>
        void Awake() {
            if(instance == null) {
                instance = this;
            }
            if(healthBar == null) {
                Debug.LogError("No healthbar hookup!");
            }
            if(healthText == null) {
                Debug.LogError("No healthtext hookup!");
            }
            if(targetHealthBar == null) {
                Debug.LogError("No target health bar");
            }
            if(targetNameText == null) {
                Debug.LogError("No target name");
            }
            selected = null;
            mphColor = mphPanel[0].color;
        }

        void Update() {

        }

        /// <summary>
        /// Converts the current mouse position from Input to world space and places the cursor
        /// there at a fixed depth of -5, returning that point.
        /// </summary>
        public Vector3 PutCursorAt(Vector3 mousePosition) {
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            mousePos.z = -5.0f;
            cursorObj.transform.position = mousePos;
            return mousePos;
        }

        /// <summary>
        /// The bar is floored at zero but the text shows the raw value, so negative health appears
        /// in the text. Each call below 50 restarts the blood curtain fade, so repeated damage
        /// keeps it visible.
        /// </summary>
        public void ChangeHealth(float cur) {
            if(cur > 0) {
                healthBar.value = cur;
            } else {
                healthBar.value = 0f;
            }
            healthText.text = "" + cur;
            if(cur < 50f) {
                bloodCurtain.Flash();
            }
        }

        /// <summary>
        /// The text is refreshed from the bar's own current value, not from a value passed in.
        /// </summary>
        public void ChangeMaxHealth(float max) {
            healthBar.maxValue = max;
            healthText.text = "" + healthBar.value;
            healthHighlight.Flash();
        }

        /// <summary>
        /// The (int) cast binds before the multiplication, so a speed of 2.7 shows 2 * 20 = 40 MPH.
        /// Actions per second are the absolute speed clamped to 1 to 5 and truncated, so 0 shows "1
        /// Action/Sec" and 3.4 shows "3 Actions/Sec".
        /// </summary>
        public void ChangeSpeed(float newSpeed) {
            speedText.text = (int)newSpeed * speedMultiplier + " MPH";
            int speedActions = (int)Mathf.Clamp(Mathf.Abs(newSpeed), 1, 5);
            if (speedActions > 1) {
                speedActionText.text = speedActions + " Actions/Sec";
            }else {
                speedActionText.text = "1 Action/Sec";
            }
            speedHighlight.Flash();
            // Panels 0 up to (int)|speed| - 1 are enabled and the rest disabled; for example, 3.4
            // lights three panels. mphPanel must hold at least five images.
            for (int i = 0; i < 5; ++i) {
                if (i >= (int)Mathf.Abs(newSpeed)) {
                    mphPanel[i].enabled = false;
                } else {
                    mphPanel[i].enabled = true;
                }
            }
        }

        /// <summary>
        /// Turns the panel at index turn white and resets the rest to the cached default color. A
        /// turn outside 0 to 4 leaves every panel at the default.
        /// </summary>
        public void SetTurn(int turn) {
            for (int i = 0; i < 5; ++i) {
                if(i == turn) {
                    mphPanel[i].color = Color.white;
                } else {
                    mphPanel[i].color = mphColor;
                }
            }
        }

        /// <summary>
        /// The sign of grip picks the bar: 0.4 fills the positive bar to 0.4 and empties the
        /// negative one, while -0.3 empties the positive bar and fills the negative one to 0.3. The
        /// other bar is always zeroed, so only one shows a fill.
        /// </summary>
        public void ChangeGrip(float grip, bool flash) {
            if(grip >= 0) {
                gripNegativeBar.fillAmount = 0.0f;
                gripPositiveBar.fillAmount = grip;
            }else {
                gripPositiveBar.fillAmount = 0.0f;
                gripNegativeBar.fillAmount = -grip;
            }
            if (flash) {
                gripHighlight.Flash();
            }
        }

        /// <summary>
        /// Null hides the health bar, name and selection marker; otherwise they are shown and
        /// filled from the entity. The marker is placed at the entity's position once and does not
        /// follow it afterward. Colors set by UpdateVehicleTarget are not reset here.
        /// </summary>
        public void UpdateTarget(Entity newTarget) {
            selected = newTarget;
            if (selected == null) {
                targetHealthBar.gameObject.SetActive(false);
                targetNameText.gameObject.SetActive(false);
                selectObj.gameObject.SetActive(false);
            } else {
                targetHealthBar.gameObject.SetActive(true);
                targetNameText.gameObject.SetActive(true);
                targetNameText.text = selected.archetypeName;
                targetHealthBar.maxValue = selected.maxHealth;
                targetHealthBar.value = selected.curHealth;
                selectObj.gameObject.SetActive(true);
                selectObj.transform.position = selected.transform.position;
            }
        }

        /// <summary>
        /// Unlike UpdateTarget, the canHit state also restyles the marker and name and toggles the
        /// highlight of weapon slot index. A negative index skips the highlight. The colors set
        /// here stay until the next call to this method.
        /// </summary>
        public void UpdateVehicleTarget(int index, Entity newTarget, bool canHit) {
            if(newTarget == null) {
                Debug.LogError("Update Vehicle target to null!");
            }
            selected = newTarget;
            targetNameText.gameObject.SetActive(true);
            targetNameText.text = selected.archetypeName;
            selectObj.gameObject.SetActive(true);
            selectObj.transform.position = selected.transform.position;

            if (canHit) {
                selectObj.GetComponent<SpriteRenderer>().color = Color.white;
                targetNameText.color = Color.white;
                targetHealthBar.gameObject.SetActive(true);
                targetHealthBar.maxValue = selected.maxHealth;
                targetHealthBar.value = selected.curHealth;
                if (index >= 0) {
                    weaponHighlight[index].SetHighlight(true);
                }
            } else {
                // A translucent red marker and a grey name signal a target that cannot be hit, and
                // the health bar is hidden in that case.
                selectObj.GetComponent<SpriteRenderer>().color = new Color(1.0f, 0.0f, 0.0f, 0.5f);
                targetNameText.color = Color.grey;
                targetHealthBar.gameObject.SetActive(false);
                if (index >= 0) {
                    weaponHighlight[index].SetHighlight(false);
                }
            }
            
        }

        /// <summary>
        /// Hides the target display and clears the highlight for every vehicle side, so
        /// weaponHighlight needs at least VehicleSide.NUM_SIDES entries. The selected field keeps
        /// its last entity.
        /// </summary>
        public void ClearVehicleTarget() {
            targetHealthBar.gameObject.SetActive(false);
            targetNameText.gameObject.SetActive(false);
            selectObj.gameObject.SetActive(false);
            for (int i = 0; i < (int)VehicleSide.NUM_SIDES; ++i) {
                weaponHighlight[i].SetHighlight(false);
            }
        }

        /// <summary>
        /// The comparison runs before the new fill is written, so only a drop flashes: 0.8 to 0.5
        /// flashes, while 0.5 to 0.8 does not.
        /// </summary>
        public void UpdateArmor(int index, int armorVal, float armorPct) {
            if(armorPct < armorBar[index].fillAmount) {
                armorHighlight[index].Flash();
            }
            armorText[index].text = armorVal.ToString();
            armorBar[index].fillAmount = armorPct;
        }

        /// <summary>
        /// A null weapon or WeaponType.None hides the slot icon and returns, leaving the recharge
        /// image as it was. Otherwise the recharge image gets the bright icon and the slot icon the
        /// dark one. SetCharge(1) then lets UICharge raise the fill toward full at its recharge
        /// rate instead of jumping there.
        /// </summary>
        public void SetupWeapon(int index, Weapon newWpn) {
            if(newWpn == null || newWpn.type == WeaponType.None) {
                weaponIcon[index].gameObject.SetActive(false);
                return;
            }
            weaponIcon[index].gameObject.SetActive(true);
            weaponRecharge[index].GetComponent<Image>().sprite = newWpn.inventoryIcon;
            weaponIcon[index].sprite = newWpn.darkInventoryIcon;
            weaponRecharge[index].SetCharge(1.0f);
        }

        /// <summary>
        /// Through UICharge, a value below the current fill applies immediately, while a higher one
        /// is approached at 2.5 per second; for example, 0.0 to 1.0 takes 0.4 seconds.
        /// </summary>
        public void UpdateWeapon(int index, float rechargePct) {
            weaponRecharge[index].SetCharge(rechargePct);
        }

        public void HighlightWeapon(int index, bool on) {
            weaponHighlight[index].SetHighlight(on);
        }

        /// <summary>
        /// A flash overrides and clears any highlight set by HighlightWeapon on the same slot.
        /// </summary>
        public void FlashWeapon(int index) {
            weaponHighlight[index].Flash();
        }

        // Tutorial
        public void StartTutorial() {
            StartCoroutine(TutorialAlerts());
        }

        /// <summary>
        /// Shows eight hints six seconds apart, about 42 seconds in all. Each ShowHint overwrites
        /// whatever hint is visible, including ones shown elsewhere such as level changes. A second
        /// StartTutorial runs a parallel sequence that interleaves with the first. The coroutine
        /// runs on this MonoBehaviour, so it stops if the object is deactivated or destroyed.
        /// </summary>
        IEnumerator TutorialAlerts() {
            ShowHint("Welcome to Auto Fire");
            yield return new WaitForSeconds(6.0f);
            ShowHint("Press A/D to turn your vehicle");
            yield return new WaitForSeconds(6.0f);
            ShowHint("Press W/S to accelerate or decelerate");
            yield return new WaitForSeconds(6.0f);
            ShowHint("Press SPACE to coast forward or wait");
            yield return new WaitForSeconds(6.0f);
            ShowHint("Aim with the mouse. Left Click to fire");
            yield return new WaitForSeconds(6.0f);
            ShowHint("Moving faster gives you more actions, but will lose grip");
            yield return new WaitForSeconds(6.0f);
            ShowHint("You can fire every action, but each weapon has a cooldown");
            yield return new WaitForSeconds(6.0f);
            ShowHint("Press X to pull the handbrake");
        }

        /// <summary>
        /// Replaces the single hint line and restarts its fade, so the newest hint always wins.
        /// </summary>
        public void ShowHint(string hint) {
            hintText.text = hint;
            hintHighlight.Flash();
        }
    }

}
