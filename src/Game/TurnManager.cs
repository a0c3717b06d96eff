/*
 * Turn order and the one shared move animation. The player acts first (PlayerAdvanceTurn); once that move has
 * played, the world catches up to the player's turn: every world piece whose turn is behind worldTurn acts in the
 * same frame (IsWorldReady) and reports its new turn, and those moves play together in one new lerp. Pieces still
 * behind act again after it; then input is taken again (IsPlayerReady). Update must run before the pieces' own, so
 * the scene makes this object first.
 */
using UnityEngine;

namespace Game
{
    public class TurnManager : MonoBehaviour
    {
        enum Phase { PlayerInput, PlayerMove, WorldAct, WorldMove }

        const float lerpTime = 0.2f;

        public static float playerTurn;
        public static float worldTurn;
        public static bool playerTurnEnded;
        public static bool lerpComplete = true;

        static Phase phase;
        static float lerpStart;
        static bool worldMoved;
        static bool worldBehind;
        static bool turnStarted;

        void Awake()
        {
            playerTurn = 0;
            worldTurn = 0;
            playerTurnEnded = false;
            lerpComplete = true;
            phase = Phase.PlayerInput;
            turnStarted = true;
        }

        void Update()
        {
            if (phase == Phase.PlayerInput)
            {
                return;
            }
            if (phase == Phase.WorldAct)
            {
                // The world acted last frame: play its moves together, or hand the turn back
                if (worldMoved)
                {
                    phase = Phase.WorldMove;
                    StartLerp();
                }
                else
                {
                    StartPlayerTurn();
                }
                return;
            }
            if (!lerpComplete)
            {
                // Pieces settle on their tiles in the frame the lerp completes; the world acts in the next one
                if (Time.time - lerpStart >= lerpTime)
                {
                    lerpComplete = true;
                }
                return;
            }
            if (phase == Phase.PlayerMove)
            {
                float lastTurn = worldTurn;
                worldTurn = playerTurn;
                for (int turn = Mathf.FloorToInt(lastTurn); turn < Mathf.FloorToInt(worldTurn); turn++)
                {
                    ChallengeManager.instance.CheckRespawn();
                }
            }
            else if (!worldBehind)
            {
                StartPlayerTurn();
                return;
            }
            phase = Phase.WorldAct;
            worldMoved = false;
            worldBehind = false;
        }

        static void StartLerp()
        {
            lerpStart = Time.time;
            lerpComplete = false;
        }

        static void StartPlayerTurn()
        {
            phase = Phase.PlayerInput;
            turnStarted = true;
        }

        public static float GetLerp()
        {
            if (lerpComplete)
            {
                return 1.0f;
            }
            return Mathf.Clamp01((Time.time - lerpStart) / lerpTime);
        }

        public static bool IsWorldReady()
        {
            return phase == Phase.WorldAct;
        }

        public static bool IsPlayerReady()
        {
            return phase == Phase.PlayerInput && !playerTurnEnded;
        }

        public static bool IsPlayerEntReady()
        {
            return phase == Phase.PlayerInput && playerTurnEnded;
        }

        public static bool HasPlayerTurnStarted()
        {
            if (turnStarted && IsPlayerReady())
            {
                turnStarted = false;
                return true;
            }
            return false;
        }

        // The player spent `turns` on one of `actions` actions per turn
        public static void PlayerAdvanceTurn(float turns = 1, int actions = 1)
        {
            UIManager.instance.SetTurn(Mathf.RoundToInt(playerTurn % 1.0f * actions) % actions);
            playerTurn += turns;
            // Fractions of a turn add up with rounding error: a sum this close to a whole turn is that turn
            if (Mathf.Abs(playerTurn - Mathf.Round(playerTurn)) < 0.001f)
            {
                playerTurn = Mathf.Round(playerTurn);
            }
            playerTurnEnded = false;
            phase = Phase.PlayerMove;
            StartLerp();
        }

        public static void WorldEntAdvanceTurnTo(float newTurn)
        {
            worldMoved = true;
            if (newTurn < worldTurn)
            {
                worldBehind = true;
            }
        }
    }
}
