/*
 * Empty MonoBehaviour; attaching it adds no behaviour to a GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class Pathing : MonoBehaviour
    {
    }
}
