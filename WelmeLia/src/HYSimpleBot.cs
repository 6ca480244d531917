/*
 * Holds a natively allocated RAYSimpleBot in _pimpl and frees it by running its destructor and
 * then operator_delete, choosing the release path by the disposing flag.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

public unsafe class HYSimpleBot: IDisposable
{
  [HandleProcessCorruptedStateExceptions]
  protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
  {
    if (disposing)
    {
      releaseOnDispose();
    }
    else
      releaseOnFinalize();
  }

  public void Dispose()
  {
    Dispose(disposing: true);
    GC.SuppressFinalize(this);
  }

  private RAYSimpleBot* _pimpl;

  private void releaseOnDispose()
  {
    if (_pimpl != null)
    {
      Native.RAYSimpleBot_destruct(_pimpl);
      Native.operator_delete(_pimpl);
      // Clearing the pointer makes a repeated Dispose call skip the release instead of freeing the
      // same memory twice.
      _pimpl = null;
    }
  }

  private void releaseOnFinalize()
  {
    if (_pimpl != null)
    {
      Native.RAYSimpleBot_destruct(_pimpl);
      Native.operator_delete(_pimpl);
    }
  }
}
