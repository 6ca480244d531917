/*
 * Event argument that carries a single untyped value, set in the constructor and read-only after
 * that.
 */
using System;

namespace MelvoLor.RenbeVel
{
    public class DrawInfoChangeEventArgs : EventArgs
    {
        private object m_objParam;

        public DrawInfoChangeEventArgs(object objParam)
        {
            m_objParam = objParam;
        }

        /// <summary>
        /// Receivers must cast Param to whatever type the raiser passed.
        /// </summary>
        public object Param
        {
            get
            {
                return m_objParam;
            }
        }
    }
}
