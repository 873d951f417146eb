/*
 * Visit count and timestamps; ConvertEvent sends SessionsCount, LastVisit and FirstVisit.
 */
using System;

namespace BraroNix.Analytics
{
    internal class PiwikSession
    {
        public int SessionsCount { get; set; }

        public DateTime LastVisit { get; set; }

        public DateTime FirstVisit { get; set; }

        public DateTime CurrentVisit { get; set; }
    }
}
