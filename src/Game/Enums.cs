namespace Game
{
    // Turning right is +1, the opposite direction is +4 (mod NUM_DIRS)
    public enum FaceDirection
    {
        N, NE, E, SE, S, SW, W, NW, NUM_DIRS
    }

    // Clockwise from the front: the target arc of a side is yaw - side * 90
    public enum VehicleSide
    {
        Front, Right, Back, Left, NUM_SIDES
    }

    public enum VehicleTurn
    {
        Left, Right
    }

    public enum moveAction
    {
        None, Wait, North, South, East, West
    }

    public enum WeaponType
    {
        None, Melee, Ram, Gun, Launcher
    }

    // Index into World.cellTypes. Black is not 0, so a new Tile (cellType 0) is not mistaken for the map's border.
    public enum TileTypes
    {
        Black = 1, Solid, Rubble, Road, RoadEW, RoadNS, RoadX
    }
}
