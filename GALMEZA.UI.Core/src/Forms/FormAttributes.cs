using System;

namespace GALMEZA.UI.Core
{
    /// <summary>
    /// 窗体在依赖注入容器中的生存期
    /// </summary>
    public enum FormLifetime
    {
        Singleton,
        Transient,
    }

    /// <summary>
    /// 注册到依赖注入容器的窗体，并给出生存期
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class InjectFormAttribute : Attribute
    {
        public InjectFormAttribute(FormLifetime lifetime)
        {
            Lifetime = lifetime;
        }

        public FormLifetime Lifetime { get; }
    }

    /// <summary>
    /// 需要登录资金账号才能打开的窗体
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class AuthorizeFromAttribute : Attribute
    {
    }
}
