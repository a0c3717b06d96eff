/*
 * Vehicle version of the player controller. Each frame it reads input to wait, fire a mounted
 * weapon at the entity under the mouse, handbrake, turn or change speed, and it ends the turn by
 * setting TurnManager.playerTurnEnded. A hover pass tracks the tile under the cursor: it shows
 * target details and orients a targeting arc when the weapon facing that side is in range. After
 * each action, input stays locked until every key and the mouse button are released. Release
 * re-arms input and places a marker on the next tile the vehicle will enter. It also pushes armor
 * changes to the UI and holds an offered weapon until a dialog callback mounts or discards it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DarkTonic.MasterAudio;

namespace Game
{
    public class PlayerVehicleController : PlayerController
    {
        public SpriteRenderer speedMarkerPrefab;

        bool markersPlaced;
        /// <summary>
        /// Pool of markers filled in Start. PlaceMarkers and EraseMarkers only ever touch the first
        /// entry.
        /// </summary>
        List<SpriteRenderer> speedMarkers = new List<SpriteRenderer>();
        /// <summary>
        /// Latch that allows one action per press. It is cleared after an action and set again only
        /// when input is fully released.
        /// </summary>
        bool inputReady = true;
        VehicleEntity thisVehicle;
        /// <summary>
        /// Arc placed on the vehicle and rotated toward the side whose weapon covers the cursor.
        /// </summary>
        public Transform targetArc;
        /// <summary>
        /// Last tile the cursor was over. Setting it to null forces the hover pass to run again on
        /// the next frame.
        /// </summary>
        Tile hoveredTile;

        // Use this for initialization
        protected override void Start()
        {
            // base.Start calls the overridden ClearTarget, so the vehicle target UI is cleared
            // before thisVehicle is assigned.
            base.Start();
            thisVehicle = GetComponent<VehicleEntity>();
            for (int i = 0; i < 5; i++)
            {
                SpriteRenderer marker = Instantiate(speedMarkerPrefab);
                marker.gameObject.SetActive(false);
                speedMarkers.Add(marker);
            }

            hoveredTile = null;
            UIManager.instance.ChangeGrip(1.0f, false);
        }

        // Update is called once per frame
        protected override void Update()
        {
            // Replaces the base spawn step, since base.Update is never called. It also sets speed,
            // armor and weapon UI for each side. The float cast keeps the armor fraction from
            // becoming an integer division: 30 of 40 gives 0.75, not 0.
            if (!initialized)
            {
                ProD.Address randomCell = World.instance.FindEmptyCell(20);
                thisEnt.SetLocation(randomCell.x, randomCell.y);
                World.instance.PopulateTileArea(thisEnt.tileX, thisEnt.tileY);

                UIManager.instance.ChangeSpeed(0.0f);
                for (int i = 0; i < (int)VehicleSide.NUM_SIDES; i++)
                {
                    UIManager.instance.UpdateArmor(i, thisVehicle.curArmor[i], thisVehicle.curArmor[i] / (float)thisVehicle.maxArmor[i]);
                    UIManager.instance.SetupWeapon(i, thisVehicle.mountedWeapons[i]);
                }

                initialized = true;
            }
            // Input is re-armed only when both axes read exactly zero and the left button is up;
            // that is also when the move preview is placed. Because inputReady starts true, no
            // preview appears before the first action.
            if (!inputReady && Input.GetAxis("Horizontal") == 0 && Input.GetAxis("Vertical") == 0 && !Input.GetMouseButton(0))
            {
                inputReady = true;
                PlaceMarkers();
            }

            // At the start of each player turn, every side's weapon readiness is refreshed and the
            // target is cleared, which also makes the hover pass run again.
            if (TurnManager.HasPlayerTurnStarted())
            {
                for(int i = 0; i < (int)VehicleSide.NUM_SIDES; i++)
                {
                    UIManager.instance.UpdateWeapon(i, thisVehicle.mountedWeapons[i].GetReadyFrac());
                }
                ClearTarget();
            }

            if (dead)
            {
                if (deadInput)
                {
                    if (Input.anyKeyDown)
                    {
                        SceneManager.LoadScene("Stub");
                    }
                }
                else if (Time.time > deadTimer)
                {
                    deadInput = true;
                    UIManager.instance.ShowHint("Press any key to restart");
                }
                return;
            }

            if (UIManager.instance.acceptMoveInput)
            {
                // The hover work below runs only when the cursor reaches a different tile from
                // last frame.
                Vector3 cursorPos = UIManager.instance.PutCursorAt(Input.mousePosition);
                Tile curTile = World.GetTile(cursorPos);
                if(curTile != hoveredTile)
                {
                    hoveredTile = curTile;
                    int side;
                    Entity underEnt = hoveredTile.GetBlockingEnt();
                    // An entity not on the player team becomes the target and picks the weapon
                    // side. Otherwise the side comes from the cursor's tile position.
                    if(underEnt != null && !underEnt.playerTeam)
                    {
                        SelectTarget(underEnt);
                        side = thisVehicle.GetWeaponSide(underEnt);
                    }
                    else
                    {
                        ClearTarget();
                        side = thisVehicle.GetWeaponSide(World.TilePos(cursorPos));
                    }

                    // A negative side means no weapon faces that way. In that case, or when the
                    // weapon cannot reach the cursor tile, the arc is hidden and the cursor turns
                    // half-transparent red.
                    if (side < 0 || thisVehicle.mountedWeapons[side].IsInRange(World.TilePos(cursorPos)) == false)
                    {
                        targetArc.gameObject.SetActive(false);
                        UIManager.instance.cursorObj.GetComponent<SpriteRenderer>().color = new Color(1, 0, 0, 0.5f);
                    }
                    else
                    {
                        targetArc.gameObject.SetActive(true);
                        targetArc.transform.position = thisVehicle.transform.position;
                        // The arc yaw is the facing yaw minus 90 degrees per side index. For
                        // example, a facing yaw of 90 with side 2 gives -90.
                        targetArc.transform.eulerAngles = new Vector3(0, 0, Entity.GetFacingYaw(thisVehicle.curFacing) - side * 90);
                        UIManager.instance.cursorObj.GetComponent<SpriteRenderer>().color = Color.white;
                    }
                }
            }

            // Actions are checked in priority order: wait, fire, handbrake, then movement axes.
            // Only the first that applies is taken.
            if (UIManager.instance.acceptMoveInput && inputReady && TurnManager.IsPlayerReady())
            {
                bool validAction = false;
                if (Input.GetButton("Wait"))
                {
                    validAction = true;
                }
                else if (inputReady && Input.GetMouseButton(0))
                {
                    Tile cursorTile = World.GetTile(UIManager.instance.cursorObj.transform.position);
                    Entity tileEnt = cursorTile.GetBlockingEnt();
                    // Clicking an empty tile, or one holding a target that cannot be fired at, is
                    // not an action, so the turn continues.
                    if(tileEnt != null && thisVehicle.CanIFireAtTarget(tileEnt))
                    {
                        thisVehicle.FireAtTarget(tileEnt);
                        validAction = true;
                        inputReady = false;
                    }
                }
                else if (Input.GetButtonDown("Handbrake") && thisVehicle.speed != 0)
                {
                    thisVehicle.Handbrake();
                    validAction = true;
                }
                else
                {
                    float hAxis = Input.GetAxis("Horizontal");
                    float vAxis = Input.GetAxis("Vertical");

                    // Turning takes priority over speed changes. Vertical input requests one step
                    // of speed change; for example, speed 2 with up held asks for 3.
                    if (hAxis > 0)
                    {
                        thisVehicle.Turn(VehicleTurn.Right);
                        validAction = true;
                    }
                    else if (hAxis < 0)
                    {
                        thisVehicle.Turn(VehicleTurn.Left);
                        validAction = true;
                    }
                    else if (vAxis > 0)
                    {
                        thisVehicle.ChangeSpeed(thisVehicle.speed + 1);
                        validAction = true;
                    }
                    else if (vAxis < 0)
                    {
                        thisVehicle.ChangeSpeed(thisVehicle.speed - 1);
                        validAction = true;
                    }
                }

                // The turn ends through the flag rather than PlayerAdvanceTurn. The preview is
                // hidden, the target countdown ticks, and input stays locked until release.
                if (validAction)
                {
                    TurnManager.playerTurnEnded = true;
                    EraseMarkers();
                    targetTurn--;
                    if(targetTurn <= 0)
                    {
                        ClearTarget();
                    }
                    inputReady = false;
                }
            }
        }

        /// <summary>
        /// Previews the one tile the vehicle enters next: in front along moveFacing when speed is
        /// positive, behind when negative, nothing at speed zero. The marker turns red when grip is
        /// zero or below. Its position follows moveFacing, but its rotation follows curFacing.
        /// </summary>
        void PlaceMarkers()
        {
            int x = thisEnt.tileX;
            int y = thisEnt.tileY;

            ProD.Address nextSpace;

            bool blocked = false;
            if (thisVehicle.speed > 0)
            {
                // This loop runs once, so only the first pooled marker is used.
                for (int i = 0; i < 1; i++)
                {
                    if (!blocked)
                    {
                        nextSpace = thisVehicle.GetSquareInFront(x, y, thisVehicle.moveFacing);
                        if (World.GetTile(nextSpace).IsBlocked())
                        {
                            blocked = true;
                        }
                        speedMarkers[i].gameObject.SetActive(true);
                        if(thisVehicle.grip <= 0)
                        {
                            speedMarkers[i].color = Color.red;
                        }
                        else
                        {
                            speedMarkers[i].color = Color.white;
                        }
                        speedMarkers[i].transform.position = World.TilePos(nextSpace);
                        speedMarkers[i].transform.rotation = Quaternion.Euler(0, 0, Entity.GetFacingYaw(thisEnt.curFacing));
                        x = nextSpace.x;
                        y = nextSpace.y;
                    }
                    // If the tile ahead is blocked, the marker just shown is hidden again, so an
                    // obstacle produces no preview.
                    if (blocked)
                    {
                        speedMarkers[i].gameObject.SetActive(false);
                    }
                }
            }
            else if (thisVehicle.speed < 0)
            {
                for (int i = 0; i < 1; i++)
                {
                    if (!blocked)
                    {
                        nextSpace = thisVehicle.GetSquareBehind(x, y, thisVehicle.moveFacing);
                        if (World.GetTile(nextSpace).IsBlocked())
                        {
                            blocked = true;
                        }
                        speedMarkers[i].gameObject.SetActive(true);
                        if (thisVehicle.grip <= 0)
                        {
                            speedMarkers[i].color = Color.red;
                        }
                        else
                        {
                            speedMarkers[i].color = Color.white;
                        }
                        speedMarkers[i].transform.position = World.TilePos(nextSpace);
                        speedMarkers[i].transform.rotation = Quaternion.Euler(0, 0, Entity.GetFacingYaw(thisEnt.curFacing));
                        x = nextSpace.x;
                        y = nextSpace.y;
                    }
                    if (blocked)
                    {
                        speedMarkers[i].gameObject.SetActive(false);
                    }
                }
            }
            markersPlaced = true;
        }

        /// <summary>
        /// Hides the marker placed by PlaceMarkers; called as soon as an action ends the turn.
        /// </summary>
        void EraseMarkers()
        {
            for (int i = 0; i < 1; i++)
            {
                speedMarkers[i].gameObject.SetActive(false);
            }
            markersPlaced = false;
        }

        /// <summary>
        /// Reports the weapon side and whether that weapon reaches the target. A side of -1 is
        /// passed on when no weapon faces the target. Unlike the base version, it leaves targetTurn
        /// unchanged.
        /// </summary>
        public override void SelectTarget(Entity targetEnt)
        {
            int side = thisVehicle.GetWeaponSide(targetEnt);
            bool inRange = true;
            if (side < 0)
                inRange = false;
            else if (thisVehicle.mountedWeapons[side].IsInRange(targetEnt) == false)
                inRange = false;

            UIManager.instance.UpdateVehicleTarget(side, targetEnt, inRange);
        }

        /// <summary>
        /// Clearing hoveredTile makes the next hover pass treat the cursor tile as new even if the
        /// cursor has not moved.
        /// </summary>
        public override void ClearTarget()
        {
            UIManager.instance.ClearVehicleTarget();
            hoveredTile = null;
        }

        /// <summary>
        /// Dialog callback for mounting. The weapon already on the chosen side is kept and updated
        /// through CopyWeapon, and the UI is set up from the offered weapon. acquiredWeapon is not
        /// cleared afterwards.
        /// </summary>
        public void CallbackPickupWeapon(int side)
        {
            if (acquiredWeapon != null)
            {
                thisVehicle.mountedWeapons[side].CopyWeapon(acquiredWeapon);
                UIManager.instance.SetupWeapon(side, acquiredWeapon);
            }
            UIManager.instance.dialogPickup.HidePanel();
        }

        /// <summary>
        /// Dialog callback for declining the offer. It drops the held weapon and closes the panel.
        /// </summary>
        public void CallbackDiscardWeapon()
        {
            acquiredWeapon = null;
            UIManager.instance.dialogPickup.HidePanel();
        }

        /// <summary>
        /// Holds the weapon until one of the two dialog callbacks answers.
        /// </summary>
        public void PickupWeapon(Weapon wpn)
        {
            acquiredWeapon = wpn;
            UIManager.instance.dialogPickup.ShowPanel(wpn);
        }

        /// <summary>
        /// Applies the amount to each side in turn and refreshes that side's bar with the ratio of
        /// current to maximum armor.
        /// </summary>
        public void AddAllArmor(int addAmt)
        {
            for (int i = 0; i < (int)VehicleSide.NUM_SIDES; i++)
            {
                thisVehicle.AddArmor(i, addAmt);
                UIManager.instance.UpdateArmor(i, thisVehicle.curArmor[i], thisVehicle.curArmor[i] / (float)thisVehicle.maxArmor[i]);
            }
        }

        /// <summary>
        /// Same per-side refresh as AddAllArmor, but raises the maximum armor through AddArmorMax.
        /// </summary>
        public void AddAllArmorMax(int addAmt)
        {
            for (int i = 0; i < (int)VehicleSide.NUM_SIDES; i++)
            {
                thisVehicle.AddArmorMax(i, addAmt);
                UIManager.instance.UpdateArmor(i, thisVehicle.curArmor[i], thisVehicle.curArmor[i] / (float)thisVehicle.maxArmor[i]);
            }
        }
    }
}
