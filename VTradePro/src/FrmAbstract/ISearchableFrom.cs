using System.Threading.Tasks;

namespace VTradePro.FrmAbstract
{
    /// <summary>
    /// 可按代码搜索的窗体
    /// </summary>
    public interface ISearchableFrom
    {
        Task<bool> SearchAsync(string symbol, bool groupChange = true);
    }
}
