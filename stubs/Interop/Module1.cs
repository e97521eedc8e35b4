// Stand-in for the C++ runtime module functions of the native bridge (std): copies and clears an exception_ptr's 8 bytes.
namespace std
{
    public static class Module1
    {
        public static unsafe void __ExceptionPtrCopy(void* dest, void* source)
        {
            *(long*)dest = *(long*)source;
        }

        public static unsafe void __ExceptionPtrDestroy(void* ptr)
        {
            *(long*)ptr = 0;
        }
    }
}
