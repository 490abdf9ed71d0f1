namespace GALMEZA.Service.ProOmsMiddle.Model
{
   /// <summary>
   /// Numbers are wire codes; changing one breaks the peer. Request and response codes share values
   /// such as 03 and 05.
   /// </summary>
   public enum OmsMiddleRequestType
    {
        /// <summary>
        /// 心跳
        /// </summary>
        headBeat = 00,

        /// <summary>
        /// 登录
        /// </summary>
        login = 01,

		/// <summary>
		/// 交易员自身持仓
		/// </summary>
		position = 03,

        /// <summary>
        /// boss可撤单
        /// </summary>
        canCancelEntrusts = 05,
        /// <summary>
        /// 交易员端统计数据
        /// </summary>
        queryAnnualBill = 21,


		/// <summary>
		/// 记录通讯协议的内容
		/// </summary>
		recordApiOrder = 41,

        /// <summary>
        /// 更新订阅价格字段
        /// </summary>
        priceUnitInfo = 42,

        /// <summary>
        /// 获取A股异动策略
        /// </summary>
        queryQuantStrategy = 81,

        /// <summary>
        /// 客户端客户端网络延迟监控
        /// </summary>
        clientMonitInfo = 101,

        // 界面调用的名称，与上面同义的取同一编码
        SendPositionData = position,
        SendCancelListData = canCancelEntrusts,
        QueryAnnualBill = queryAnnualBill,
        PlaceOrderApi = recordApiOrder,
        ReqQuantStrategy = queryQuantStrategy,
        QueryQuantStrategy = queryQuantStrategy,
        SendClientMonitInfo = clientMonitInfo,
    }

    /// <summary>
    /// Incoming message codes; 80 is pushed and 81 answers the query request.
    /// </summary>
    public enum OmsMiddleResponseType
    {
        /// <summary>
        /// 心跳
        /// </summary>
        heartBeat = 00,


        /// <summary>
        /// 交易员自身持仓
        /// </summary>
        position = 03,

        /// <summary>
        /// boss可撤单
        /// </summary>
        canCancelEntrusts = 05,

        /// <summary>
        /// 配置数据更改
        /// </summary>
        configChange = 20,

        /// <summary>
        /// 更新订阅价格字段
        /// </summary>
        priceUnitInfo = 42,

        /// <summary>
        /// A股异动策略
        /// </summary>
        quantStrategy = 80,

        /// <summary>
        /// A股异动策略
        /// </summary>
        queryQuantStrategy = 81,

        /// <summary>
        /// 客户端客户端网络延迟监控
        /// </summary>
        clientMonitInfo = 101,  
        
        /// <summary>
        /// 账号被挤下线
        /// </summary>
        accountKickOffOnline = 104,

      /// <summary>
      /// 上传日志
      /// </summary>
      uploadProClientLog = 201,

        // 界面调用的名称，与上面同义的取同一编码
        BossPosition = position,
        UPDATE_BOSS_POSITION_STOCK = position,
        CanTrade = canCancelEntrusts,
        UPDATE_BOSS_CAN_CANCEL_STOCK = canCancelEntrusts,
        PushSelfStrategy = quantStrategy,
        KickOffLine = accountKickOffOnline,
        ProUploadLogWhenLogin = uploadProClientLog,

        /// <summary>
        /// 移除boss持仓(中台无此编码，客户端不会收到)
        /// </summary>
        REMOVE_BOSS_POSITION_STOCK = 1001,

        /// <summary>
        /// 网络断开(中台无此编码，客户端不会收到)
        /// </summary>
        BrokenNetwork = 1002,
    }
}
