/*
 * Builds an ErrorMsg by copying its six arguments straight into the matching properties, with no
 * checks, so null or empty values are stored as given.
 */
using GALMEZA.Service.Storage.Model;

namespace GALMEZA.Service.Storage.Map
{
    public class MapErrorMsg
    {
        public static ErrorMsg GetErrorMsg(
            string account,
            string platform,
            string symbol,
            string operateType,
            int errorCode,
            string msg)
        {
            return new ErrorMsg
            {
                Account = account,
                Platform = platform,
                Symbol = symbol,
                OperateType = operateType,
                ErrorCode = errorCode,
                Msg = msg
            };
        }
    }
}
