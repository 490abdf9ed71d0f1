namespace GALMEZA.Service.Storage
{
    /// <summary>
    /// 设置数据服务接口（SetDataService 实现）
    /// </summary>
    public interface ISetDataService
    {

    }
}
