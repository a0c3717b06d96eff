/*
 * Builds a biome in the shared Methods.grid. The grid is sized to the World and cleared to abyss,
 * then a fixed sequence of Methods passes runs: walls, then path in all remaining abyss, then a
 * wall frame. The abyss-to-path pass must follow the wall passes, so that whatever is not wall
 * ends up as path.
 */
using UnityEngine;
using ProD;

namespace Game
{
	public static class Gen_StickBiome
	{
		/// <summary>
		/// With no initializer this field defaults to 0, so PrepareMap clears every cell to 0.
		/// </summary>
		static int type_Abyss;							//  0: Abyss
        static int type_Path = 2;							//  2: Path 
        static int type_Wall = 1;							//  1: Wall
        
        static int frame_Size = 2;
        
        
        static int repeat_0 = 160;                         

        static void PrepareMap(){
            Methods.grid = new int[World.sizeX, World.sizeY];
            for( int x = 0; x < World.sizeX; x++ ){
                for( int y = 0; y < World.sizeY; y++ ){
                    Methods.grid[x, y] = type_Abyss;
                }
            }
        }

        public static void Generate(){
            PrepareMap();
            Methods.AddNoise_III( type_Wall, repeat_0, 0 );               	// FILL WITH WALLS
            Methods.Elongate( type_Wall, 3, 4, true );                    	// MAKE SOLID CHUNKS
            Methods.SetCellsOfTypeAToB( type_Abyss, type_Path );    		// MAKE PATH
            Methods.FrameMap( type_Wall, frame_Size );						// FRAME OUTER EDGE					
            Methods.Elongate( type_Wall, 2, 7, false );						// TEXTURE
        }


	}
}
