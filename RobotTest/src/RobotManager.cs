/*
 * A single process-wide instance holds the Robots list, which Main fills and timer passes and
 * shutdown iterate. The getter returns the list itself, so callers modify it directly.
 */
using System.Collections.Generic;

namespace RobotTest
{
    public class RobotManager
    {

        public List<Robot> Robots
        {
            get { return _robots; }
        }
        private List<Robot> _robots = new List<Robot>();

        private static RobotManager _instance = new RobotManager();
        public static RobotManager Instance { get { return _instance; } }
    }
}
