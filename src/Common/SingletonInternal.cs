using System;

namespace RalsaTia.Common
{
    /// <summary>
    /// 单例基类：Instance 在首次读取时创建，派生类可以使用非公开的构造器
    /// </summary>
    public abstract class SingletonInternal<T> where T : class
    {
        private static T _Instance;

        public static T Instance
        {
            get
            {
                // Each closed T has its own static _Instance, so every derived singleton keeps a
                // separate instance.
                if (_Instance == null) _Instance = (T)Activator.CreateInstance(typeof(T), true);
                return _Instance;
            }
        }
    }
}
