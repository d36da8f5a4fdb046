/*
 * Holds the pipe-pool version as a System.Version that is created once and returned by
 * PoolVersion.
 */
using System;
using System.ComponentModel.Composition;

namespace CalvaZa.Threading.PipePool
{
    public static class PoolConstants
    {       
        public static System.Version PoolVersion
        {
             get {return PoolConstants._poolVersion;}
        }
        private static readonly System.Version _poolVersion = new Version("0.4.0");
    }
}
