/*
 * Empty class with no fields or methods; it computes nothing.
 */
using UnityEngine;

namespace Game
{
    public class PathingAlgorithm
    {
    }
}
