/*
 * Supplies WPF's built-in stroke-eraser and point-eraser cursors by using reflection to call the
 * internal PenCursorManager type, found in the assembly that defines Application. Each cursor is
 * built on the first read of its static property and then kept in a static field. A null result is
 * not kept, so the next read tries again. The point-eraser path chooses its arguments from the
 * internal method's parameter count, and it logs and returns null on any exception; the
 * stroke-eraser path has no such guard.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Media;


namespace MelvoLor.Helper
{
    public class CursorHelper
    {
        private static Cursor _strokeEraserCursor;
        private static Cursor _pointEraserCursor;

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
        /// 获取划擦光标
        /// </summary>
        /// <returns></returns>
        private static Cursor GetStrokeEraserCursor()
        {
            //获取包含指定类型的程序集示例
            Assembly assembly = Assembly.GetAssembly(typeof(Application));

            //返回指定类型的程序集实例内部类型
            Type type = assembly.GetType("MS.Internal.Ink.PenCursorManager");

            //返回指定类型的方法
            MethodInfo method = type.GetMethod("GetStrokeEraserCursor", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod);

            //调用指定类型的方法
            var result = method.Invoke(null, null) as Cursor;

            // The as cast gives null if the call returns something other than a Cursor, and the
            // getter then retries on its next read.
            return result;
        }

        /// <summary>
        /// 获取擦除光标
        /// </summary>
        /// <returns></returns>
        private static Cursor GetPointEraserCursor()
        {
            try
            {
                //获取包含指定类型的程序集示例
                Assembly assembly = Assembly.GetAssembly(typeof(Application));

                //返回指定类型的程序集实例内部类型
                Type type = assembly.GetType("MS.Internal.Ink.PenCursorManager");

                //返回指定类型的方法
                MethodInfo method = type.GetMethod("GetPointEraserCursor", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod);

                // A 10 by 10 rectangle with an identity transform describes the eraser tip that
                // the cursor image is drawn from.
                StylusShape shape = new RectangleStylusShape(10, 10);
                Matrix matrix = Matrix.Identity;
                Cursor result = null;

                ParameterInfo[] parameters = method.GetParameters();
                // The internal signature is checked at run time: two parameters take only the
                // shape and matrix, four also take DPI scales, and any other count leaves result
                // null.
                if (parameters.Length == 2)
                {
                    result = method.Invoke(null, new object[] { shape, matrix }) as Cursor;
                }
                else if (parameters.Length == 4)
                {
                    PropertyInfo propertyDpiX = typeof(SystemParameters).GetProperty("DpiX", BindingFlags.Static | BindingFlags.NonPublic);
                    PropertyInfo propertyDpi = typeof(SystemParameters).GetProperty("Dpi", BindingFlags.Static | BindingFlags.NonPublic);

                    // DpiX supplies the horizontal value and Dpi the vertical one; at 144 DPI, for
                    // example, the scale passed is 144 / 96.0 = 1.5.
                    int nDpiX = (int)propertyDpiX.GetValue(null, null);
                    int nDpiY = (int)propertyDpi.GetValue(null, null);
                    // The four-parameter overload takes the DPI scales derived from the values read
                    // above, relative to the standard 96 DPI.
                    result = method.Invoke(null, new object[] { shape, matrix, nDpiX / 96.0, nDpiY / 96.0 }) as Cursor;
                }

                return result;
            }
            catch (Exception e)
            {
                // A missing type, method or property ends up here, and the null returned is not
                // cached by the getter.
                GlobalMethods.LogError("XML:LogErrorToServer:", e);

                return null;
            }
        }


    }
}
