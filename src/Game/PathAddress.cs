/*
 * Empty class with no fields or methods; it holds no data.
 */
using UnityEngine;

namespace Game
{
    public class PathAddress
    {
    }
}
