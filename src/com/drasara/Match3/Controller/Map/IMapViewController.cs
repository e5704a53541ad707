/*
 * Map view contract: the host object, a message receiver, the island controllers and a touch-block
 * flag. Moving to an island, giving a key and scrolling to the paywall each take a callback for
 * when the operation is done.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Com.Drasara.Match3.Controller.Map
{

    public interface IMapViewController
    {
        GameObject GameObject { get; }
        GameObject MessageReciever  { get; set; }
        IEnumerable<IIslandViewController> IslandViewControllers { get; }
        bool TouchIsBlocked { get; set; }

        void MoveToIsland (int islandId, bool smooth, Action callback);
        void SetEnabled(bool enabled, bool isEnableRightNow);
        void ShowKeyGiving(int islandId, Action callback);
        void ScrollWithKeyToPaywall (Action callback);
		void SetMapBlockPosition (float blockPosition);
    }
}
