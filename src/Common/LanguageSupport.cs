/*
 * Pairs a key with a not-found string, and defines an abstract package that keeps a typed source
 * and passes its not-found string to the base class.
 */
using RalsaTia.Common;
using RalsaTia.Data;
using RalsaTia.Diagnostics;
using System.Runtime.CompilerServices;

namespace RalsaTia.Common
{
    public struct TranslateItem
    {
        public TranslateItem(string key, string notFoundString)
        {
            this.Key = key;
            this.NotFoundString = notFoundString;
        }

        public string Key { get; set; }

        public string NotFoundString { get; set; }
    }

    public abstract class LanguagePackage<T> : LanguagePackageBase where T : class
    {
        protected T _Source;

        public LanguagePackage(T source, string notFoundString) : base(notFoundString)
        {
            this._Source = source;
        }

        /// <summary>
        /// Subclasses apply the named language file to a target and report the outcome as a bool.
        /// </summary>
        public abstract bool UpdateLanguageToTarget<TTarget>(string lanFileName, TTarget target) where TTarget : class;
    }
}
