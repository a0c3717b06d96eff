/*
 * Lays out a tile map directly in World's tiles. The border is set to Black and the interior to
 * Solid, and rubbleAmt random interior cells become Rubble. The interior is then split into a
 * row-major grid of square sectors. Neighbouring sectors share a door coordinate on their common
 * edge, and each sector gets roads that join its doors through a central block. Every write goes
 * through SetCell, which never changes Black cells and merges crossing NS and EW roads into RoadX.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public static class MapGeneration
	{
		static List<MapSector> sectorList;

		static int sectorSize = 10;
		static int rubbleAmt = 200;				// One cell at a time

		/// <summary>
		/// This count leaves out the one-cell border on each side, and integer division drops any
		/// leftover columns. For example, sizeX 53 gives 51/10 = 5 sectors, and the last column
		/// stays Solid.
		/// </summary>
		static int sectorsX = (World.sizeX -2) / sectorSize;
		static int sectorsY = (World.sizeY -2) / sectorSize;

		class MapSector
		{
			public int left, bottom;
			public int height, width;

			public int doorLeft = 0;
			public int doorBottom = 0;
			public int doorRight = 0;
			public int doorTop = 0;

			public int centerX = 0;
			public int centerY = 0;

			public MapSector(int newLeft, int newBottom, int newWidth, int newHeight){
				left = newLeft;
				bottom = newBottom;
				width = newWidth;
				height = newHeight;
			}

			public int right{
				get{ return left + width - 1; }
			}

			public int top{
				get{ return bottom + height - 1; }
			}

			/// <summary>
			/// Range(int,int) excludes its max, so the result runs from left+border to
			/// left+width-border-1. With width 10 and border 2 that is left+2 to left+7. A sector
			/// that is too narrow only logs an error and still returns a value.
			/// </summary>
			public int GetRandomXPos(int border){
				if( width < 1 + border * 2 ){
					Debug.LogError("Width=" + width + "  Border=" + border);
				} return left + UnityEngine.Random.Range( border, width - border );
			}

			public int GetRandomYPos(int border){
				if( height < 1 + border * 2 ){
					Debug.LogError("Height=" + height + "  Border=" + border);
				} return bottom + UnityEngine.Random.Range( border, height - border );
			}
		}

		public static void Generate(){
			EraseAndFill();

			for(int i=0;i<rubbleAmt;i++){
				FillRandom(TileTypes.Rubble);
			}

			BreakIntoSectors();
		}

		static void BreakIntoSectors() {

			sectorList = new List<MapSector>();
			MapSector newSector, sibling;

			int left;
			int bottom = 1;

			// Sectors start at (1,1) and are stored row by row, so a sector's index is
			// row*sectorsX+col.
			for( int row = 0; row < sectorsY; row++ ){
				left = 1;
				for( int col = 0; col < sectorsX; col++ ){
					newSector = new MapSector( left, bottom, sectorSize, sectorSize );

					// The left neighbour is already in the list, so it gets the same y as its
					// doorRight. A 0 means no door. A real door is never 0, because positions are
					// at least bottom+2, which is 3.
					if( col > 0 ){
						newSector.doorLeft = newSector.GetRandomYPos(2);
						sibling = sectorList[row * sectorsX + (col-1)];
						sibling.doorRight = newSector.doorLeft;
					}

					if( row > 0 ){
						newSector.doorBottom = newSector.GetRandomXPos(2);
						sibling = sectorList[(row-1) * sectorsX + col];
						sibling.doorTop = newSector.doorBottom;
					}

					sectorList.Add( newSector );
					left += sectorSize;
				} bottom += sectorSize;
			}

			for(int sectorRow = 0; sectorRow < sectorsY; sectorRow++){
				for(int sectorCol = 0; sectorCol < sectorsX; sectorCol++){
					BuildSector( sectorList[sectorRow * sectorsX + sectorCol] );
				}
			}
		}

		static void BuildSector( MapSector sector ){
			int doorX1 = sector.doorBottom;
			int doorX2 = sector.doorTop;
			int doorY1 = sector.doorLeft;
			int doorY2 = sector.doorRight;

			// A missing door gets a random position here only to size the central block. The
			// sector's own door field stays 0, so no corridor is drawn on that side.
			if( doorX1 <= 0 ){ doorX1 = sector.GetRandomXPos(2);}
			if( doorX2 <= 0 ){ doorX2 = sector.GetRandomXPos(2);}
			if( doorY1 <= 0 ){ doorY1 = sector.GetRandomYPos(2);}
			if( doorY2 <= 0 ){ doorY2 = sector.GetRandomYPos(2);}

			int doorLeftX = Mathf.Min(doorX1,doorX2);
			int doorRightX = Mathf.Max(doorX1,doorX2);
			int doorBotY = Mathf.Min(doorY1,doorY2);
			int doorTopY = Mathf.Max(doorY1,doorY2);

			sector.centerX = ( doorLeftX + doorRightX ) / 2;
			sector.centerY = ( doorBotY + doorTopY ) / 2;

			// The central Road block spans the door coordinates plus one cell each way. For
			// example, door x values 4 and 8 give columns 3 to 9.
			FillQuad(TileTypes.Road, doorLeftX-1, doorBotY-1, doorRightX+1, doorTopY+1);

			if(sector.doorLeft > 0){
				FillQuad(
					TileTypes.RoadEW, 
					sector.left, sector.doorLeft-1, 
					doorLeftX, sector.doorLeft+1
				);
			}
			if(sector.doorRight > 0){
				FillQuad(
					TileTypes.RoadEW, 
					doorRightX, sector.doorRight-1, 
					sector.right, sector.doorRight+1
				);

				// This is an extra random east-west strip, sectorSize cells long, starting inside
				// the sector. It can run past the sector's right edge.
				int randomXPos = UnityEngine.Random.Range( sector.left, sector.right+1 );
				int randomYPos = UnityEngine.Random.Range( sector.bottom, sector.top+1 );

				FillQuad(
					TileTypes.RoadEW,
					randomXPos, randomYPos, 
					randomXPos + sectorSize-1, randomYPos
				);
			}
			if(sector.doorBottom > 0){
				FillQuad(
					TileTypes.RoadNS, 
					sector.doorBottom-1, sector.bottom,
					sector.doorBottom+1, doorBotY
				);
			}
			if(sector.doorTop > 0){
				FillQuad(
					TileTypes.RoadNS,
					sector.doorTop-1, doorTopY,
					sector.doorTop+1, sector.top
				);

				int randomXPos = UnityEngine.Random.Range( sector.left, sector.right+1 );
				int randomYPos = UnityEngine.Random.Range( sector.bottom, sector.top+1 );

				FillQuad(
					TileTypes.RoadNS,
					randomXPos, randomYPos, 
					randomXPos, randomYPos + sectorSize-1
				);
			}
		}

		static void EraseAndFill(){
			for( int x = 0; x < World.sizeX; x++ ){
				for( int y = 0; y < World.sizeY; y++ ){
					// The outer ring becomes Black, and SetCell refuses to overwrite Black, so the
					// ring survives every later fill.
					if( x == 0 || y == 0 || x == World.sizeX-1 || y == World.sizeY-1 ){
						SetCell( TileTypes.Black, x, y );
					} else {
						SetCell( TileTypes.Solid, x, y );
					}
				}
			}
		}

		/// <summary>
		/// The bounds are inclusive on all sides. If left&gt;right or bottom&gt;top, nothing is
		/// written.
		/// </summary>
		static void FillQuad( TileTypes newType, int left, int bottom, int right, int top ){
			for( int x = left; x <= right; x ++){
				for( int y = bottom; y <= top; y ++){
					SetCell( newType, x, y );
				}
			}
		}

		static void FillRandom( TileTypes newType ){
			// Range(1, size-1) yields 1 to size-2, so only interior cells are picked.
			SetCell( 
				newType, 
				UnityEngine.Random.Range( 1, World.sizeX -1 ), 
				UnityEngine.Random.Range( 1, World.sizeY -1 ) 
			); 
		}

        static void SetCell( TileTypes newType, int x, int y ){
			Tile tile = World.GetTile( x, y );

			if( tile.cellType == (int) newType ){ return; }
			if( tile.cellType == (int) TileTypes.Black ){ return; }

			// A RoadEW cell that receives RoadNS (or the reverse) becomes RoadX, and RoadX is
			// never changed by either road type. Any other type, such as Road or Rubble, simply
			// overwrites the cell.
			switch( newType ){
				case TileTypes.RoadNS:	// WE WANT THE CELL TO BE A NS-ROAD
					if( tile.cellType == (int) TileTypes.RoadX ){ return; }
					if( tile.cellType == (int) TileTypes.RoadEW ){
						tile.cellType = (int) TileTypes.RoadX;
					}
					else { tile.cellType = (int) TileTypes.RoadNS; }
					break;

				case TileTypes.RoadEW:	// WE WANT THE CELL TO BE AN EW-ROAD
					if( tile.cellType == (int) TileTypes.RoadX ){ return; }
					if( tile.cellType == (int) TileTypes.RoadNS ){
						tile.cellType = (int) TileTypes.RoadX;
					} else { tile.cellType = (int) TileTypes.RoadEW; }
					break;

				default:
					tile.cellType = (int) newType; break;
			}
        }

	}
}
