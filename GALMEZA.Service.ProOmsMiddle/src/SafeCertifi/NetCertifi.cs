using GALMEZA.Common.Logs;
using GALMEZA.Service.MidelModel;
using Newtonsoft.Json;

namespace GALMEZA.Service.SafeCertifi
{
    /// <summary>
    /// 中台下发配置的校验与保存
    /// </summary>
    public class NetCertifi
    {
        public static NetCertifi instance { get; } = new NetCertifi();

        /// <summary>
        /// 最近一次校验通过的中台配置
        /// </summary>
        public OmsMiddleConfig omsMiddleConfig { get; private set; }

        /// <summary>
        /// 校验中台配置，通过后保存
        /// </summary>
        /// <param name="omsMiddleConfig"></param>
        public void CheckConfigData(OmsMiddleConfig omsMiddleConfig)
        {
            if (omsMiddleConfig == null)
            {
                Logger.Singleton.Warn("中台配置为空");
                return;
            }
            this.omsMiddleConfig = omsMiddleConfig;
            Logger.Singleton.Info("中台配置更新:" + JsonConvert.SerializeObject(omsMiddleConfig));
        }
    }
}
