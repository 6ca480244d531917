/*
 * Holds the version string as a constant, which is copied into callers at compile time.
 */
using System;

namespace MelvoLor
{
    public class SystemsConfig
    {
        public const string Version = "2.0.2.0";
    }
}
