/*
 * Holds the command collections registered for the chip domain UI. Only code inside the assembly
 * can create it. Callers add collections as instances, as an array or by a type with a
 * parameterless constructor, and internal code reads them back in registration order.
 */
using System.Collections.Generic;

using RalsaTia.Core;

namespace RalsaTia.Shell
{
    /// <summary>
    /// 芯片域UI命令控制容器
    /// </summary>
    public sealed class ChipUICommandsContext
    {
        internal ChipUICommandsContext() 
        {
            this.ChipCommandsCollections = new List<IChipCommandsCollection>();
        }
        /// <summary>
        /// 注册芯片命令集合
        /// </summary>
        /// <param name="chipUICmds">所有用于注册的芯片命令集合实例</param>
        public void RegistCommandsCollections(params IChipCommandsCollection[] chipUICmds)
        {
            // Passing no arguments adds nothing, a null array makes AddRange throw
            // ArgumentNullException, and duplicates are kept.
            this.ChipCommandsCollections.AddRange(chipUICmds);
        }
        /// <summary>
        /// 注册芯片命令集合
        /// </summary>
        /// <typeparam name="TCollection">所有用于注册的芯片命令集合类型，该类型需要提供默认构造器</typeparam>
        public void RegistCommandsCollection<TCollection>() where TCollection : IChipCommandsCollection, new() 
        {
            // Builds a fresh instance on each call and hands it to the instance overload.
            this.RegistCommandsCollection(new TCollection());
        }
        /// <summary>
        /// 注册芯片命令集合
        /// </summary>
        /// <typeparam name="TCollection">所有用于注册的芯片命令集合类型</typeparam>
        /// <param name="cmdCollection">所有用于注册的芯片命令集合类</param>
        public void RegistCommandsCollection<TCollection>(TCollection cmdCollection) where TCollection : IChipCommandsCollection
        {
            this.ChipCommandsCollections.Add(cmdCollection);
        }
        /// <summary>
        /// 注册的芯片命令集合
        /// </summary>
        internal List<IChipCommandsCollection> ChipCommandsCollections { get; }
    }
}
