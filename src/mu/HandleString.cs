namespace Snow
{
    public unsafe partial class HandleString
    {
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
