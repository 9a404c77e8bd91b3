using System.Collections;
using GALTETOR.DataModels;

namespace GALTETOR.Pages
{
   public partial class DungeonView
   {
      private IEnumerator BuildFloor(FloorModel floor)
      {
         // PENDING: D1
         yield break;
      }

      private IEnumerator Turn()
      {
         // PENDING: D1
         yield break;
      }
   }
}
