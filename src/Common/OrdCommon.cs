/*
 * Lock kinds; FN_LockCheck reads TAB_LOCK for Table and CHECK_LOCK for any other value.
 */
namespace POPsAPI.Common
{
    public class OrdCommon
    {
        public enum TableCheckLockType { Table, CheckNO, Both }
    }
}
