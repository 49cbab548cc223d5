/*
 * Base class for language packages that look up display text by table name and key. Subclasses
 * load each table with ReadLanguageResource, which is called through InitHashTable, and decide in
 * GetLanguageString how a key is read from a table. Translate picks the table by name and falls
 * back to placeholder text when the table or the key is missing. UpdateBufferList runs Translate
 * over a batch of items and stores the results in order under a storage key, and
 * GetStoredBufferList fetches that list later.
 */
using RalsaTia.Common;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace RalsaTia.Common
{
    /// <summary>
    /// 语言包的基类
    /// </summary>
    public abstract class LanguagePackageBase
    {
        // 语言包每个文件的Hashtable 表
        private readonly ConcurrentDictionary<string, Hashtable> _hashTableSet = new ConcurrentDictionary<string, Hashtable>();

        // 保存语言包文本内容的缓冲链表的字典集
        private readonly ConcurrentDictionary<string, List<string>> _bufferSet = new ConcurrentDictionary<string, List<string>>();

        /// <summary>
        /// 找不到资源文本时使用的替代字符
        /// </summary>
        protected string _NotFoundString = "Unknown String";

        /// <summary>
        /// Replaces the field's initial text; Translate uses this value whenever the caller's own
        /// fallback is null or whitespace.
        /// </summary>
        public LanguagePackageBase(string notFoundString) { _NotFoundString = notFoundString; }


        #region 语言包头文件相关属性方法
        /// <summary>
        /// 语言包表集的个数
        /// </summary>
        public int TablesCount => _hashTableSet.Count;

        /// <summary>
        /// 通过对应的存储key获取对应的语言资源文本字典表
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public bool GetStoredBufferList(string keyName, out List<string> buffers) => _bufferSet.TryGetValue(keyName, out buffers);


        /// <summary>
        /// 更新存储资源文本的队列
        /// </summary>
        /// <param name="storedKeyName"></param>
        /// <param name="tableName"></param>
        /// <param name="translateItems"></param>
        /// <returns></returns>
        public bool UpdateBufferList(string storedKeyName, string tableName, IEnumerable<TranslateItem> translateItems)
        {
            // With no items, returns false and leaves any list already stored under the key
            // untouched. Count() enumerates a lazy sequence here, and the loop below enumerates it
            // a second time.
            if (translateItems == null || translateItems.Count() == 0)
                return false;

            // GetOrAdd reuses the list already stored under the key, so anyone holding that list
            // sees it cleared and refilled rather than replaced.
            var bufferList = _bufferSet.GetOrAdd(storedKeyName, new List<string>());
            if (bufferList.Count > 0)
                bufferList.Clear();

            foreach (var item in translateItems)
            {
                // The result is added even when translation fails, because Translate then outputs
                // the fallback text. The list therefore gets one entry per item, in input order.
                Translate(tableName, item.Key, out var result, item.NotFoundString);
                bufferList.Add(result);
            }

            return true;
        }

        /// <summary>
        /// 语言资源保存队列的清空方法
        /// </summary>
        public void BufferListsClear() => _bufferSet.Clear();
        /// <summary>
        /// 获取表项个数
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public int GetTableItemsCount(string tableName)
        {
            // An unknown table name counts as zero items instead of throwing.
            if (_hashTableSet.ContainsKey(tableName))
                return _hashTableSet[tableName].Count;
            return 0;
        }
        #endregion

        #region 翻译相关操作
        /// <summary>
        /// 语言包翻译文字方法
        /// </summary>
        /// <param name="tableName">表名（文件,前缀）</param>
        /// <param name="keyName">关键字</param>
        /// <param name="resultStr">翻译结果返回值</param>
        /// <param name="notFoundStr">找不到资源文本时返回的替代值</param>
        /// <returns>是否成功</returns>
        public bool Translate(string tableName, string keyName, out string resultStr, string notFoundStr)
        {
            if (_hashTableSet.ContainsKey(tableName))
            {
                var hashTable = _hashTableSet[tableName];
                // A table that exists but lacks the key falls through to the same fallback as a
                // missing table.
                if (GetLanguageString(keyName, hashTable, out resultStr))
                    return true;
            }

            // 顺序： 1.参数中指定的值 2.内部_NotFoundString 的值
            resultStr = !string.IsNullOrWhiteSpace(notFoundStr) ? notFoundStr : _NotFoundString;
            // False tells the caller that resultStr holds fallback text, not a translation.
            return false;
        }

        #endregion
        /// <summary>
        /// 留给子类实现的管理语言资源接口
        /// </summary>
        /// <param name="lanFileNames">参数是 每个语言文件的名字</param>
        public abstract bool UpdateLanguage(params string[] lanFileNames);

        #region 受保护的方法

        /// <summary>
        /// HashTable的添加更新方法（供子类调用，加载管理特定资源的HashTable）
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="langFileName"></param>
        /// <param name="formName"></param>
        protected bool InitHashTable(string tableName, string langFileName, string formName)
        {
            // If the read fails, any table already stored under that name stays in place.
            if (ReadLanguageResource(out var table, langFileName, formName))
            {
                // An existing table with the same name is replaced by the newly read one, so
                // reloading a language swaps tables without removing the name first.
                _hashTableSet.AddOrUpdate(tableName, table, (key, oldVal) => table);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gives subclasses access to a loaded table; hashtable is null when the name is unknown.
        /// </summary>
        protected bool GetHashTable(string tableName, out Hashtable hashtable)
        {
            if (_hashTableSet.ContainsKey(tableName))
            {
                hashtable = _hashTableSet[tableName];
                return true;
            }

            hashtable = null;
            return false;
        }

        #endregion

        /// <summary>
        /// 提取语言资源文本
        /// </summary>
        /// <param name="keyName"></param>
        /// <param name="hashtable"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        protected abstract bool GetLanguageString(string keyName, Hashtable hashtable, out string result);

        /// <summary>
        /// 控件资源读取
        /// </summary>
        /// <param name="hashtable"></param>
        protected abstract bool ReadLanguageResource(out Hashtable hashtable, params object[] args);
    }
}
