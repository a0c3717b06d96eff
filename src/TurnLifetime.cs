using UnityEngine;

public class TurnLifetime : MonoBehaviour {
    public float turnLife = 0.0f;
    private float curTurn;
    // Start is called before the first frame update
    void Start() {
        curTurn = Game.TurnManager.worldTurn;
    }

    // Update is called once per frame
    void Update() {
        if(Game.TurnManager.IsWorldReady() && Game.TurnManager.worldTurn > curTurn) {
            turnLife -= Game.TurnManager.worldTurn - curTurn;
            curTurn = Game.TurnManager.worldTurn;
            if(turnLife <= 0.0f) {
                Destroy(this.gameObject);
            }
        }
    }
}
