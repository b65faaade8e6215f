/*
 * Declares sequential, ANSI-layout structs for a parse item and a parser, a monitor-based lock,
 * and a disposable HandleString that holds a pointer to a parser block. Lock enters the monitor in
 * its constructor and leaves it only when Dispose is called, so the lock spans a using block.
 * HandleString's Dispose passes the pointer to Module1.free through ReleaseParser.
 */
using System;
using System.Windows.Forms;


[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential,CharSet=System.Runtime.InteropServices.CharSet.Ansi)]
public unsafe struct ParseItem_st{
    /// <summary>
    /// Fixed buffer of BUFSIZE (1024) sbytes stored inline in the struct, so the text travels with
    /// the struct's own memory.
    /// </summary>
    public fixed sbyte str[BUFSIZE];

    public int nMoji;
    public int nID;
    public int nLen;
    public int nKInfo;   /* 漢字情報 */
    public const int BUFSIZE = 1024;
};

namespace mu{
    public unsafe struct Parser{
	    public char *buff;
	    public IntPtr buffp;
	    public int nRest;
        public ParseItem_st PITem;
    };
}
namespace Snow
{
    internal class Lock : IDisposable
    {
        private Object m_pObject;
        public Lock(Object pObject)
        {
            this.m_pObject = pObject;
            // The thread that constructs the lock must be the one that disposes it, because
            // Monitor.Exit throws SynchronizationLockException when called from a thread that does
            // not own the lock.
            System.Threading.Monitor.Enter(this.m_pObject);
        }
        private void Unlock()
        {
            System.Threading.Monitor.Exit(this.m_pObject);
        }
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // With false nothing happens, so the monitor is released only through Dispose().
            if (disposing)
            {
                this.Unlock();
                return;
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

    }
        
    public unsafe partial class HandleString : IDisposable
    {
        /// <summary>
        /// Points to memory outside the managed heap; null means no parser block is held.
        /// </summary>
        unsafe mu.Parser *pParser;

        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.ReleaseParser();
               return;
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 释放解析器块并清空指针，再次 Dispose 不会重复释放
        /// </summary>
        void ReleaseParser()
        {
            if (pParser != null)
            {
                Module1.free(pParser);
                pParser = null;
            }
        }
    }
}
