/*
 * Declares a parameterless delegate type that returns nothing.
 */
namespace MelvoLor
{
    public delegate void TeacherFileSelectedHandler();
}
