/*
 * Supplies the eraser cursors that WPF's ink code builds internally by using reflection to call
 * non-public static methods on an internal pen cursor type. That type is looked up in the assembly
 * that defines Application. Each property builds its cursor on first read and then keeps it in a
 * static field.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace Teldato.Common.Core.Helpers
{
    public class CursorHelper
    {
        /// <summary>
        /// Stays null until first read, and a null result from the builder leaves it null, so the
        /// next read tries again.
        /// </summary>
        private static Cursor _strokeEraserCursor;
        private static Cursor _pointEraserCursor;
        #region stroke eraser
        public static Cursor StrokeEraserCursor
        {
            get
            {
                if (_strokeEraserCursor == null)
                {
                    _strokeEraserCursor = GetStrokeEraserCursor();
                }

                return _strokeEraserCursor;
            }
        }
        #endregion
        #region point eraser

        public static Cursor PointEraserCursor
        {
            get
            {
                if (_pointEraserCursor == null)
                {
                    _pointEraserCursor = GetPointEraserCursor();
                }
                return _pointEraserCursor;
            }
        }

        /// <summary>
        /// Any reflection failure here, such as a missing type or method, propagates to whoever
        /// reads StrokeEraserCursor.
        /// </summary>
        private static Cursor GetStrokeEraserCursor()
        {
            Assembly assembly = Assembly.GetAssembly(typeof(Application));
            var pcmType = assembly.GetType("MS.Internal.Ink.PenCursorManager");
            MethodInfo getStrokeEraseCursor = pcmType.GetMethod("GetStrokeEraserCursor", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod);
            var cursor = getStrokeEraseCursor.Invoke(null, null);
            return cursor as Cursor;
        }

        private static Cursor GetPointEraserCursor()
        {
            try
            {
                Assembly assembly = Assembly.GetAssembly(typeof(Application));
                var pcmType = assembly.GetType("MS.Internal.Ink.PenCursorManager");
                MethodInfo getPointEraseCursor = pcmType.GetMethod("GetPointEraserCursor", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod);
                // This fixed 10 by 10 rectangle sets the eraser tip size the cursor is drawn for.
                StylusShape stylusShape = new RectangleStylusShape(10, 10);

                var cursor = default(Cursor);
                // The internal method's parameter count differs by framework build: two takes
                // shape and transform, four adds the DPI scale factors for X and Y.
                if (getPointEraseCursor.GetParameters().Length == 2)
                {
                    cursor = getPointEraseCursor.Invoke(null, new object[] { stylusShape, Matrix.Identity }) as Cursor;
                }
                else if (getPointEraseCursor.GetParameters().Length == 4)
                {
                    var propertyInfo = typeof(SystemParameters).GetProperty("DpiX", BindingFlags.NonPublic | BindingFlags.Static);
                    var propertyInfo2 = typeof(SystemParameters).GetProperty("Dpi", BindingFlags.NonPublic | BindingFlags.Static);
                    // Both DPI values are read as int, and dividing by 96 turns them into scale
                    // factors, so 144 DPI gives 1.5.
                    int xDpi = (int)propertyInfo.GetValue(null, null);
                    int yDpi = (int)propertyInfo2.GetValue(null, null);

                    cursor = getPointEraseCursor.Invoke(null, new object[] { stylusShape, Matrix.Identity, xDpi / 96.0, yDpi / 96.0 }) as Cursor;
                }
                // Null when the method takes neither two nor four parameters.
                return cursor;
            }
            catch (Exception ex)
            {
                // Any failure returns null, which leaves the cache empty so the next read tries
                // again.
                return null;
            }
        }

        #endregion
    }
}
