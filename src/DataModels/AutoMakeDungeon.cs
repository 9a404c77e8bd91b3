/*
 * Builds random dungeon floors as grids of integer tile codes and returns them as comma-separated
 * text inside a FloorModel. MakeDungeon splits the floor into a square grid of equal areas, puts
 * rooms in a random subset of them, and digs a corridor stub from each room toward every occupied
 * neighbour. It then joins facing stubs, groups the rooms into connected sets with SearchRoom, and
 * links each set to the next with an L-shaped path. SearchRoom reads and fills the static friends
 * and checkAll lists, so it works only after MakeDungeon has reset them. MakeFloor runs
 * MakeDungeon in a coroutine and makes one floor per frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GALTETOR.Views;
using System;
namespace GALTETOR.DataModels
{
	/// <summary>
	/// ダンジョンを生成するクラス
	/// </summary>
	public class AutoMakeDungeon : MonoBehaviour
	{
		/// <summary>
		/// Room情報。部屋と通路の一区画のデータ
		/// </summary>
		public class RoomInfo
		{
			/// <summary>
			/// Size in tiles. It is set only for areas that hold a room, and stays 0 for Empty
			/// ones.
			/// </summary>
			public int Width;
			public int Height;
			/// <summary>
			/// 部屋 - 開始地点X
			/// </summary>
			public int StartX;
			/// <summary>
			/// 部屋 - 開始地点Y
			/// </summary>
			public int StartY;
			/// <summary>
			/// 部屋 - 終了地点X
			/// </summary>
			public int EndX;
			/// <summary>
			/// 部屋 - 終了地点Y
			/// </summary>
			public int EndY;
			/// <summary>
			/// 連結 - 右
			/// </summary>
			public Position RightRoot;
			/// <summary>
			/// 連結 - 左
			/// </summary>
			public Position LeftRoot;
			/// <summary>
			/// 連結 - 上
			/// </summary>
			public Position TopRoot;
			/// <summary>
			/// 連結 - 下
			/// </summary>
			public Position BottomRoot;
			/// <summary>
			/// 全体番号
			/// </summary>
			public int RoomNumber;
			/// <summary>
			/// True for a grid area that got no room. Such an entry has only RoomNumber set, and
			/// its Root fields stay null.
			/// </summary>
			public bool Empty;
			public bool Initial;
			/// <summary>
			/// モンスターハウスである
			/// </summary>
			public bool IsMonsterHouse;
		}

		/// <summary>
		/// friends collects the room numbers reached by the current SearchRoom flood. checkAll
		/// collects every area number already placed in a group or known to be empty, so later
		/// floods skip them.
		/// </summary>
		static List<int> friends;
		static List<int> checkAll;

		/// <summary>
		/// ダンジョンの生成
		/// </summary>
		public static FloorModel MakeDungeon (int roomsMin, int roomsMax, int sizeMin, int sizeMax)
		{
			//部屋の最大幅に該当する四角形エリアの数を算出　サイズは画面を埋め尽くす想定
			int rectX = (int)Math.Sqrt (roomsMax) + 1;
			//部屋の最大高さに該当する四角形エリアの数を算出　サイズは画面を埋め尽くす想定
			int rectY = rectX;

			// Each area is sizeMax+4 tiles on a side, so a room and its margins fit in it. The
			// grid side rectX is floor(sqrt(roomsMax))+1, so it always has more areas than
			// roomsMax. For example, roomsMax 8 gives rectX 3, which is 9 areas.
			int areaWidth = sizeMax + 4;
			int areaHeight = sizeMax + 4;

			// ランダムで部屋を作る
			int roomCreateNum = Ex.Random ().Next (roomsMin, roomsMax + 1);

			// 部屋を作る四角形の座標割り当て
			var rects = new List<int> ();
			for (int i = 0; i < rectX * rectY; i++) {
				rects.Add (i);
			}
			// Sorting on fresh Guids shuffles the area indices. Take then keeps roomCreateNum
			// distinct areas, and the final sort puts them back in ascending order. Next excludes
			// its upper bound, so roomsMax+1 lets roomsMax itself be drawn.
			var makeRoomRects = rects.OrderBy (i => Guid.NewGuid ()).Take (roomCreateNum).OrderBy (x => x);

			var list = makeRoomRects.ToList ();

			// 部屋情報クラスにして、入れてく。
			var map = new int[rectX * areaWidth, rectY * areaHeight];

			// メッシュ数を計算して、最大ならエラー
			if ((rectX * areaWidth) * (rectY * areaHeight) * 4 >= 65536) {
				// The check counts four vertices per tile and stops at 65536, Unity's 16-bit mesh
				// index limit. For example, sizeMax 10 and rectX 3 give 42×42 tiles, which is 7056
				// vertices and passes.
				throw new MeshOverException ();
			}


			// 次に使うために、情報を新しくリストに格納していく
			var roomInfo = new List<RoomInfo> ();
			// Entries are added in row-major order, empty ones included, so the list index always
			// equals RoomNumber = x + y*rectX. The corridor passes below rely on this when they
			// use ElementAt and the indexer.
			for (int y = 0; y < rectY; y++) {
				for (int x = 0; x < rectX; x++) {
					if (!list.Contains (x + y * rectX)) {
						roomInfo.Add (new RoomInfo () {
							RoomNumber = x + y * rectX,
							Empty = true
						});
						continue;
					}

					//幅の算出
					int width = Ex.Random ().Next (areaWidth / 3, areaWidth - 4);
					//高さの算出
					int height = Ex.Random ().Next (areaHeight / 3, areaHeight - 4);

					//下限上限の設定（デバック用）
					if (width < sizeMin) {
						// The random draw falls in [areaWidth/3, areaWidth-5]. With areaWidth 14
						// that is 4..9. The clamps then apply sizeMin and sizeMax.
						width = sizeMin;
					}
					if (width > sizeMax) {
						width = sizeMax;
					}
					if (height < sizeMin) {

						height = sizeMin;
					}
					if (height > sizeMax) {
						height = sizeMax;
					}
					//開始X位置
					int startX = Ex.Random ().Next (1, areaWidth - width - 2);
					//開始Y位置
					int startY = Ex.Random ().Next (2, areaHeight - height - 2);

					// Every tile of an occupied area is written: room tiles get 5 and the rest get
					// 0. startX lies in [1, areaWidth-width-3], so at least three columns stay
					// free on the right side for the corridor. startY starts at 2.
					for (int arx = 0; arx < areaWidth; arx++) {
						for (int ary = 0; ary < areaHeight; ary++) {

							//ルームの座標を記録 地面(床目)
							if (startX <= arx && arx < startX + width && startY <= ary && ary < startY + height) {
								map[x * areaWidth + arx, y * areaHeight + ary] = 5;
							}
							//ルームの座標以外を記録 地面以外(0)
							else {
								map[x * areaWidth + arx, y * areaHeight + ary] = 0;
							}
						}
					}

					//完成した情報をいれていく
					var info = new RoomInfo () {
						Width = width,
						Height = height,
						StartX = x * areaWidth + startX,
						StartY = y * areaHeight + startY,
						EndX = x * areaWidth + startX + width - 1,//配列用なので-1
						EndY = y * areaHeight + startY + height - 1,//配列用なので-1
						RoomNumber = x + y * rectX
					};


					// StartX/StartY and EndX/EndY are absolute map coordinates, and both ends are
					// inclusive.
					roomInfo.Add (info);
				}
			}

			// 通路の作成
			for (int y = 0; y < rectY; y++) {
				for (int x = 0; x < rectX; x++) {
					if (!list.Contains (x + y * rectX))
						continue;

					//今所得しているルームの情報
					var current = roomInfo.ElementAt (x + y * rectX);

					//左方向にルームがあるなら
					if (x - 1 >= 0 && list.Contains (x - 1 + y * rectX)) {
						//開始Y決して　端から使うとその部屋の側面にくっついちゃうから
						var startY = Ex.Random ().Next (current.StartY, current.EndY);

						//左方向へ横断歩道を
						for (int i = current.StartX - 1; i > x * areaWidth - 1 ; i--) {
							// The corridor row is drawn with Next(StartY, EndY), which excludes
							// EndY, so it never uses the bottom row. The loop runs to the area's
							// left edge column. LeftRoot is overwritten on every step, so it ends
							// on that edge tile.
							map[i, startY] = 4;

							current.LeftRoot = new Position () {
								x = i,
								y = startY
							};
						}
					}
					//右方向にルームがあるなら
					if (x + 1 < rectX && list.Contains (x + 1 + y * rectX)) {
						//開始Y決して　端から使うとその部屋の側面にくっついちゃうから
						var startY = Ex.Random ().Next (current.StartY, current.EndY);

						// 以下、右方向へ横断歩道を

						for (int i = current.EndX + 1; i < (x + 1) * areaWidth; i++) {
							// The corridor runs to the area's last column, (x+1)*areaWidth-1. The
							// right neighbour's left stub ends in the very next column, but
							// usually on a different row.
							map[i, startY] = 6;

							current.RightRoot = new Position () {
								x = i,
								y = startY
							};
						}
					}


					//上方向にルームがあるなら
					if (y - 1 >= 0 && list.Contains (x + (y - 1) * rectX)) {
						//開始Y決して　端から使うとその部屋の側面にくっついちゃうから
						var startX = Ex.Random ().Next (current.StartX, current.EndX);

						//上方向へ横断歩道を
						for (int i = current.StartY - 1; i > y * areaHeight - 1; i--) {
							// This is the vertical version of the left stub. It ends on the area's
							// top row, and TopRoot keeps that last tile.
							map[startX, i] = 8;

							current.TopRoot = new Position () {
								x = startX,
								y = i
							};
						}
					}
					//下方向にルームがあるなら
					if (y + 1 < rectY && list.Contains (x + (y + 1) * rectX)) {
						//開始Y決して　端から使うとその部屋の側面にくっついちゃうから
						var startX = Ex.Random ().Next (current.StartX, current.EndX);
						//下方向へ横断歩道を
						for (int i = current.EndY + 1; i < (y + 1) * areaHeight; i++) {
							// The bottom stub ends on the area's last row, next to the row where
							// the lower neighbour's top stub (code 8) ends.
							map[startX, i] = 2;

							current.BottomRoot = new Position () {
								x = startX,
								y = i
							};
						}
					}
					//更新したものを代入する
					roomInfo[x + y * rectX] = current;
				}
			}

			// This pass joins facing stubs. For each right stub it searches the next column
			// outward for the neighbour's left-stub code 4, checking up before down at each
			// distance. It then fills that gap in its own column with 6. For example, RightRoot
			// (13,5) and a left stub at (14,8) are found at iy=3, so (13,5)..(13,8) become 6.
			for (int y = 0; y < rectY; y++) {
				for (int x = 0; x < rectX; x++) {
					if (!list.Contains (x + y * rectX))
						continue;
					//今所得しているルームの情報
					var current = roomInfo.ElementAt (x + y * rectX);

					if (current.RightRoot != null) {
						var correctLength = 0;
						var isUpConnect = false;
						var isDownConnect = false;
						for (int iy = 0; iy < areaHeight; iy++) {
							correctLength = iy;
							//上方向に通路をつなげる
							if (current.RightRoot.y - iy >= 0 && map[(current.RightRoot.x + 1), current.RightRoot.y - iy] == 4) {
								isUpConnect = true;
								break;
							}
							//エリアを超えていないなら
							if (current.RightRoot.y + iy < rectY * areaHeight) {
								//下方向に通路をつなげる
								if (map[(current.RightRoot.x + 1), current.RightRoot.y + iy] == 4) {
									isDownConnect = true;
									break;
								}
							}

						}


						if (isUpConnect) {
							for (int i = 0; i <= correctLength; i++) {
								map[current.RightRoot.x, current.RightRoot.y - i] = 6;
							}
						}
						if (isDownConnect) {
							for (int i = 0; i <= correctLength; i++) {
								map[current.RightRoot.x, current.RightRoot.y + i] = 6;
							}
						}
					}
					// This is the same join for vertical stubs. It searches the row below
					// BottomRoot for the upper-stub code 8, checking left before right. It then
					// fills BottomRoot's row with 2 up to the column it found.
					if (current.BottomRoot != null) {
						var correctLength = 0;
						var isLeftConnect = false;
						var isRightConnect = false;
						for (int i = 0; i < areaWidth; i++) {
							correctLength = i;
							//左方向に通路をつなげる
							if (current.BottomRoot.x - i >= 0 && map[(current.BottomRoot.x - i), (current.BottomRoot.y + 1)] == 8) {
								isLeftConnect = true;
								break;
							}
							//エリアを超えていないなら
							if (current.BottomRoot.x + i < rectX * areaWidth) {
								//右方向に通路をつなげる
								if(map[(current.BottomRoot.x + i), (current.BottomRoot.y + 1)] == 8){
									isRightConnect = true;
									break;
								}
							}

						}
						//得られた情報から正しい位置へ再描画
						
						if (isLeftConnect) {
							for (int i = 0; i <= correctLength; i++) {
								map[current.BottomRoot.x - i , (current.BottomRoot.y)] = 2;
							}
						}
						if(isRightConnect){
							for (int i = 0; i <= correctLength; i++) {
								map[current.BottomRoot.x + i , (current.BottomRoot.y)] = 2;
							}
						}
					}


				}
			}

			// Each non-empty room that is not yet grouped starts a flood. The rooms it reaches
			// become one sorted group in resultRooms. Rooms already in checkAll produce an empty
			// friends list and are skipped. The loop stops early once every area has been counted.
			checkAll = new List<int> ();
			var resultRooms = new List<List<int>> ();

			//探査で全て見つかったら終了していいのだろうか。。。
			//自身のリストの探索
			foreach (var room in roomInfo) {
				if (room.Empty) {
					checkAll.Add (room.RoomNumber);
					continue;
				}

				friends = new List<int> ();
				SearchRoom (room, roomInfo, null, rectX);
				if (friends.Count > 0) {
					checkAll.AddRange (friends);
					friends = friends.OrderBy (x => x).ToList ();
					resultRooms.Add (friends);
				} else {
					continue;
				}
				if (checkAll.Count == rectX * rectY) {
					break;
				}
			}



			//導線を接続する
			for (int i = 0; i < resultRooms.Count - 1; i++) {
				// Only consecutive groups are linked, so n groups get n-1 paths. Together these
				// chain all groups into one.
				var currentList = resultRooms.ElementAt (i);
				var otherList = resultRooms.ElementAt (i + 1);

				//どれとどれを繋げるのか
				var minDistance = areaWidth * areaHeight;//回数の最大値を決める
				RoomInfo first = null;
				RoomInfo otherFirst = null;

				// For every room in the current group, it finds the nearest room of the next group
				// by centre distance, truncated to int. It keeps the overall closest pair. The
				// strict < means that on a tie the first pair found wins.
				foreach (var roomNumber in currentList) {
					var room = roomInfo.First (x => x.RoomNumber == roomNumber);
					var centerX = (room.StartX + room.EndX) / 2;
					var centerY = (room.StartY + room.EndY) / 2;

					var nearestDistance = areaWidth * areaHeight;
					RoomInfo nearest = null;
					foreach (var otherNumber in otherList) {
						var candidate = roomInfo.First (x => x.RoomNumber == otherNumber);
						var candidateCenterX = (candidate.StartX + candidate.EndX) / 2;
						var candidateCenterY = (candidate.StartY + candidate.EndY) / 2;

						//各部屋の間には存在する
						// ルートを繋げる！
						var distance = (int)Math.Sqrt (Math.Pow (candidateCenterX - centerX, 2) + Math.Pow (candidateCenterY - centerY, 2));

						if (distance < nearestDistance) {
							nearestDistance = distance;
							nearest = candidate;
						}
					}


					if (nearestDistance < minDistance) {
						minDistance = nearestDistance;
						first = room;
						otherFirst = nearest;
					}
				}



				// ルートを繋げる！
				var firstCenterX = (first.StartX + first.EndX) / 2;
				var firstCenterY = (first.StartY + first.EndY) / 2;
				var otherCenterX = (otherFirst.StartX + otherFirst.EndX) / 2;
				var otherCenterY = (otherFirst.StartY + otherFirst.EndY) / 2;

				// Equal centres are pushed apart by one tile so that one of the four
				// strict-inequality branches below always matches. An aligned pair would otherwise
				// draw nothing.
				if (firstCenterX == otherCenterX)
					otherCenterX -= 1;
				if (firstCenterY == otherCenterY)
					otherCenterY -= 1;


				// Each branch draws an L: first along first's centre row to the other's column,
				// then along that column to the other's centre row. Each branch also covers both
				// end tiles.
				if (firstCenterX > otherCenterX && firstCenterY > otherCenterY) {
					for (int xi = firstCenterX; xi >= otherCenterX; xi--) {
						map[xi, firstCenterY] = 9;
					}
					for (int yi = firstCenterY; yi >= otherCenterY; yi--) {
						map[otherCenterX, yi] = 9;
					}
				}
				if (firstCenterX > otherCenterX && firstCenterY < otherCenterY) {
					for (int xi = firstCenterX; xi >= otherCenterX; xi--) {
						map[xi, firstCenterY] = 9;
					}
					for (int yi = firstCenterY; yi <= otherCenterY; yi++) {
						map[otherCenterX, yi] = 9;
					}
				}

				if (firstCenterX < otherCenterX && firstCenterY < otherCenterY) {
					for (int xi = firstCenterX; xi <= otherCenterX; xi++) {
						map[xi, firstCenterY] = 9;
					}
					for (int yi = firstCenterY; yi <= otherCenterY; yi++) {
						map[otherCenterX, yi] = 9;
					}
				}

				if (firstCenterX < otherCenterX && firstCenterY > otherCenterY) {
					for (int xi = firstCenterX; xi <= otherCenterX; xi++) {
						map[xi, firstCenterY] = 9;
					}
					for (int yi = firstCenterY; yi >= otherCenterY; yi--) {
						map[otherCenterX, yi] = 9;
					}
				}

			}

			// 通路になる部分を規定する
			for (int ary = 0; ary < rectY * areaHeight; ary++) {
				for (int arx = 0; arx < rectX * areaWidth; arx++) {
					//ルームの座標以外を記録 地面以外(0)
					if (map[arx, ary] != 0) {
						// All non-zero codes collapse to 2 here. An empty tile directly above a 2
						// becomes 1. Rows go top-down, so that tile above has already been visited
						// and keeps its 1.
						map[arx, ary] = 2;
					}

					if ((map[arx, ary] == 2) && (ary > 0) && (map[arx, ary - 1] == 0)) {
						map[arx, ary - 1] = 1;
					}
				}
			}

			// ランダムで初期位置を決める
			var initRoom = roomInfo.Where (x => x.Empty == false).OrderBy (x => Guid.NewGuid ()).ElementAt (0);
			// Next excludes EndX/EndY, so the start lies strictly inside the room, away from all
			// four edges.
			var initialX = Ex.Random ().Next (initRoom.StartX + 1, initRoom.EndX);
			var initialY = Ex.Random ().Next (initRoom.StartY + 1, initRoom.EndY);

			// Y is flipped to count from the bottom of the map. With a height of 42, a map row of
			// 10 becomes 32. objectMap below still uses unflipped rows.
			initialY = (areaHeight * rectY) - initialY;

			// オブジェクト情報
			var objectMap = new int[rectX * areaWidth, rectY * areaHeight];

			// The monster room is chosen from rooms other than the start room when any exist. With
			// a single room, it falls back to that room.
			var otherRooms = roomInfo.Where (x => x.Empty == false && x != initRoom);

			RoomInfo monsterRoom = null;

			if (otherRooms != null && otherRooms.Count () > 0) {
				monsterRoom = otherRooms.OrderBy (x => Guid.NewGuid ()).ElementAt (0);

			} else {
				monsterRoom = roomInfo.Where (x => x.Empty == false).OrderBy (x => Guid.NewGuid ()).ElementAt (0);
			}
			var monsterX = Ex.Random ().Next (monsterRoom.StartX + 1, monsterRoom.EndX);
			var monsterY = Ex.Random ().Next (monsterRoom.StartY + 1, monsterRoom.EndY);

			// The monster's interior tile is marked with 1 on an otherwise all-zero layer.
			objectMap[monsterX, monsterY] = 1;
			
			//変数
			var stringMap = string.Empty;  //マップ
			var stringObj = string.Empty;  //オブジェクト
			
			//マップを記録
			for (int ary = 0; ary < rectY * areaHeight; ary++) {
				// Each map row becomes comma-joined values, and rows are joined with newlines.
				// Remove(0,1) drops the leading separator at both levels.
				var line = string.Empty;
				var objLine = string.Empty;
				for (int arx = 0; arx < rectX * areaWidth; arx++) {
					line += "," + map[arx, ary];
					objLine += "," + objectMap[arx, ary];
				}
				//csvを作成
				line = line.Remove (0,1);
				objLine = objLine.Remove (0,1);
				stringMap += "\n" + line;
				stringObj += "\n" + objLine;
			}
			
			//csvを作成
			stringMap = stringMap.Remove (0,1);
			stringObj = stringObj.Remove (0,1);
			
			return new FloorModel () {
				Map = stringMap,
				Object = stringObj,
				InitialPosition = new Position(initialX, initialY),
				RoomNumMin = roomsMin,
				RoomNumMax = roomsMax,
				RoomSizeMin = sizeMin,
				RoomSizeMax = sizeMax,
				FloorWidth = rectX * areaWidth,
				FloorHeight = rectY * areaHeight,
				RoomInfos = roomInfo
			};
		}

		/// <summary>
		/// Depth-first flood over the Root links. It follows a direction only when that stub
		/// exists. Stubs are set only toward occupied neighbours, so the neighbour found by
		/// RoomNumber ±1 or ±rectX always exists. Rooms already in friends or checkAll end the
		/// branch, which also stops cycles.
		/// </summary>
		public static void SearchRoom(RoomInfo room, List<RoomInfo> allRoomInfo, Direction? from, int rectX)
		{
			//追加済みのものはスルー
			if (friends.Any(x => x == room.RoomNumber))
			{
				return;
			}


			//やり終わってる
			//全部ぶち回してるから、途中で全部返ってくるかもー。
			if (checkAll.Count > 0) {
				if(checkAll.Any(x => x == room.RoomNumber))
					return;
			}

			friends.Add(room.RoomNumber);


			if (room.LeftRoot != null)
			{
				// The branch is not taken when the flood would step straight back into the room it
				// just came from.
				if (from != Direction.Right || from == null)
				{
					//左側を検索する
					var next = allRoomInfo.First(x => x.RoomNumber == room.RoomNumber - 1);
					SearchRoom(next, allRoomInfo, Direction.Left, rectX);
				}
			}

			if (room.RightRoot != null)
			{
				if (from != Direction.Left || from == null)
				{
					//右側を検索する
					var next = allRoomInfo.First(x => x.RoomNumber == room.RoomNumber + 1);
					SearchRoom(next, allRoomInfo, Direction.Right, rectX);
				}
			}

			if (room.TopRoot != null)
			{
				if (from != Direction.Down || from == null)
				{
					//上側を検索する
					var next = allRoomInfo.First(x => x.RoomNumber == room.RoomNumber - rectX);
					SearchRoom(next, allRoomInfo, Direction.Up, rectX);
				}
			}

			if (room.BottomRoot != null)
			{
				if (from != Direction.Up || from == null)
				{
					//下側を検索する
					var next = allRoomInfo.First(x => x.RoomNumber == room.RoomNumber + rectX);
					SearchRoom(next, allRoomInfo, Direction.Down, rectX);
				}
			}
		}

		public Coroutine MakeFloor(RoomRequest request, List<FloorModel> list, Loading ld, GameObject callObject, GameObject alertView){
			// The coroutine runs on this MonoBehaviour, and the returned Coroutine can be yielded
			// to wait for all floors.
			return StartCoroutine(MakeFloorIterator(request, list, ld, callObject, alertView));
		}

		static IEnumerator MakeFloorIterator(RoomRequest request, List<FloorModel> list, Loading ld, GameObject callObject, GameObject alertView){
			var i = 0;
			// One floor is made per frame, and the loading text shows progress such as "2/5". The
			// mesh size depends only on roomsMax and sizeMax, so MeshOverException is thrown on
			// the first floor or not at all. After the alert, the loop ends and list keeps any
			// floors already added.
			while(i < request.CreateNumber){
				FloorModel model = null;
				try{
					model = AutoMakeDungeon.MakeDungeon(request.RoomNumMin, request.RoomNumMax, request.RoomSizeMin, request.RoomSizeMax);

				}catch(MeshOverException){
					CommonAlertViewModel.ShowMessageSingle(callObject, alertView, null, UILocalize.GetLocalizedString("Dungeon_Floor_Create_MeshOver"));
					break;
				}
				// Floor names are numbered on from CountOrigin. With CountOrigin 3, the first
				// floor made is number 4.
				model.Name = "フロア" + (i + 1 + request.CountOrigin);
				model.MakeMode = request.Mode;

				list.Add (model);

				ld.Message = (i + 1) + "/" + request.CreateNumber;
				yield return null;
				i++;
			}

		}
	}

	/// <summary>
	/// Parameters for one MakeFloor run: how many floors to make, the room-count and room-size
	/// ranges passed to MakeDungeon, the mode, and the numbering offset.
	/// </summary>
	public class RoomRequest{
		public int CreateNumber;
		public int RoomNumMin;
		public int RoomNumMax;
		public int RoomSizeMin;
		public int RoomSizeMax;
		public FloorMakeMode Mode;
		public int CountOrigin;
	}
}
