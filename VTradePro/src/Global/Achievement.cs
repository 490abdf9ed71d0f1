/*
 * Holds a fixed catalogue of three achievements, built once by the static constructor and exposed
 * through the static Acheievements list. Each entry starts unachieved. Callers set IsAchieved and
 * attach the two images, while Name and Desc keep the values given here.
 */
using System.Collections.Generic;

namespace VTradePro.Global
{
    class Achievement
    {
        /// <summary>
        /// 勋章列表
        /// </summary>
        public static System.Collections.Generic.List<Achievement> Acheievements { get; private set; }

        /// <summary>
        /// Runs once, before the class is first used, so the list holds Ids 1, 2 and 3 in that
        /// order.
        /// </summary>
        static Achievement()
        {
            Acheievements = new System.Collections.Generic.List<Achievement>();

            Acheievements.Add(new Achievement
            {
                Id = 1,
                Name = "-大赢家-",
                Desc = "您的SP指标超过了90%，恭喜您获得了“大赢家”称号",
                IsAchieved = false
            });
            Acheievements.Add(new Achievement
            {
                Id = 2,
                Name = "-大富翁-",
                Desc = "您的总资产超过了一百万，恭喜您获得了“大富翁”称号",
                IsAchieved = false
            });
            Acheievements.Add(new Achievement
            {
                Id = 3,
                Name = "-小蜜蜂-",
                Desc = "通过辛勤劳动，您的HP指标超过了90%，恭喜您获得了“小蜜蜂”称号",
                IsAchieved = false
            });
        }
        /// <summary>
        /// The constructor is private, so code outside this class cannot create entries. Only the
        /// object initializers in the static constructor build them, and those may also set the
        /// private setters of Name and Desc.
        /// </summary>
        private Achievement()
        {
        }

        /// <summary>
        /// 勋章Id
        /// </summary>
        public int Id
        {
            get;
            set;
        }

        /// <summary>
        /// 勋章名称
        /// </summary>
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// 勋章描述
        /// </summary>
        public string Desc
        {
            get;
            private set;
        }

        /// <summary>
        /// 勋章图片（205*230）
        /// </summary>
        public System.Drawing.Image NormalImage
        {
            get;
            set;
        }

        /// <summary>
        /// 勋章图片（40*40）
        /// </summary>
        public System.Drawing.Image SmallImage
        {
            get;
            set;
        }

        /// <summary>
        /// 是否获得勋章
        /// </summary>
        public bool IsAchieved
        {
            get;
            set;
        }


    }
}
