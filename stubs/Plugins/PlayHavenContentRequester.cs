/*
 * Stand-in for the PlayHaven SDK's content requester (ads are not rebuilt). Request only logs that
 * content was requested for the placement and records the placement in Requests.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PlayHaven
{
    public class PlayHavenContentRequester : MonoBehaviour
    {
        /// <summary>Placements requested so far, in order (read by tests).</summary>
        public static readonly List<string> Requests = new List<string>();

        public string placement;

        public void Request()
        {
            Requests.Add(placement);
            Debug.Log("PlayHaven (stand-in): content requested for placement '" + placement + "'");
        }
    }
}
