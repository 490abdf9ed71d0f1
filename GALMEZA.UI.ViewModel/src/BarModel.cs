/*
 * Keeps TipModel items in a dictionary keyed by each item's Title. The constructor and Add both
 * use Dictionary.Add, so a repeated or null Title throws. The indexer reads or writes under any
 * key it is given. Enumeration hands out only the stored models.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GALMEZA.UI.ViewModel
{
    /// <summary>
    /// 存储多个UIModel
    /// </summary>
    public class BarModel : IEnumerable<TipModel>
    {
        /// <summary>
        /// 存储多个UIModel
        /// </summary>
        private Dictionary<string, TipModel> models = new Dictionary<string, TipModel>();
        /// <summary>
        /// A missing key throws KeyNotFoundException on get; set adds or overwrites and does not
        /// check that the key matches the model's Title.
        /// </summary>
        public TipModel this[string index]
        {
            get { return models[index]; }
            set { models[index] = value; }
        }

        /// <summary>
        /// 获得UIModel个数
        /// </summary>
        public int Count
        {
            get { return models.Count; }
        }

        /// <summary>
        /// 构造
        /// </summary>
        public BarModel()
        { }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="bindModels">构造器参数  IEnumerable集合</param>
        public BarModel(IEnumerable<TipModel> bindModels)
        {
            foreach (TipModel item in bindModels)
            {
                // A duplicate Title throws partway through, and the items added before it stay in
                // the collection.
                models.Add(item.Title, item);
            }
        }

        /// <summary>
        /// 添加UIModel
        /// </summary>
        /// <param name="model">UIModel</param>
        public void Add(TipModel model)
        {
            models.Add(model.Title, model);
        }

        /// <summary>
        /// 移除UIModel
        /// </summary>
        /// <param name="title">标题</param>
        /// <returns></returns>
        public bool Remove(string title)
        {
            // Returns false, and changes nothing, when no model has this title.
            return models.Remove(title);
        }

        public IEnumerator<TipModel> GetEnumerator()
        {
            // Projects away the keys. Adding or removing models while a caller is still
            // enumerating throws InvalidOperationException.
            return models.Select(m => m.Value).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
