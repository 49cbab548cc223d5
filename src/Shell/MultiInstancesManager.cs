/*
 * Keeps cloned copies of the current chip model so each can be read and changed by index, plus a
 * view object and an enabled flag per instance index. CreateMoreModel has to run first. The public
 * accessors answer false, default or 0 for an index at or past the clone count, while the internal
 * lookups throw.
 */
using RalsaTia.Common;
using RalsaTia.Core;
using RalsaTia.Data;
using System.Collections.Generic;

namespace RalsaTia.Shell
{
    public class MultiInstancesManager : SingletonInternal<MultiInstancesManager>
    {
        readonly List<ChipModel> manyInstances = new List<ChipModel>();

        readonly Dictionary<int, object> manyPartRegGrids=new Dictionary<int, object>();
        readonly Dictionary<int, bool> manyPartRegGridEnabledMap = new Dictionary<int, bool>();

        public bool CreateMoreModel(int num)
        {
            if (DomainCurrent.CurrentChipModel == null)
            {
                return false;
            }

            // Earlier clones are discarded on every call. A num of 0 or less leaves the list empty
            // but still returns true.
            manyInstances.Clear();
            for (int i = 0; i < num; i++)
            {
                manyInstances.Add((DomainCurrent.CurrentChipModel.Clone() as ChipModel));
            }
            return true;
        }
        public bool SetInstancePropertyValue(int modelIndex, string route, object value)
        {
            if (modelIndex >= manyInstances.Count)
            {
                return false;
            }
            var model = manyInstances[modelIndex];
            string[] names = route.Split('/');
            model.SetPropertyValue(names[0], names[1], value);
            
            return true;
        }
        public T GetInstancePropertyValue<T>(int modelIndex, string route)
        {
            if (modelIndex >= manyInstances.Count)
            {
                return default(T);
            }

            // The route uses the "group/name" form, and a route without '/' throws before the try
            // block.
            string[] names = route.Split('/');
            var model = manyInstances[modelIndex];
            var value = model.GetPropertyValue(names[0], names[1], out var type);
            try
            {
                // The value goes through its string form and the type the model reports. If
                // BufferToValue returns false, the default of T is returned. Any exception,
                // including a failed cast to T, is reported and rethrown.
                if (ValueConvert.BufferToValue(value.ToString(), type, out var converted))
                {
                    return (T)converted ;
                }
                return default(T);
            }
            catch (System.Exception ex)
            {
                MessageCenter.PushMessageByType("数值转换时发生了异常 路由名：" + route, EMessageClass.Error);
                throw ex;
            }
        }

        public bool SetInstanceRegisterValue(int modelIndex,int regIndex,string regName, byte beginIndex, byte endIndex, ushort value)
        {
            if (modelIndex >= manyInstances.Count)
            {
                return false;
            }
            var model = manyInstances[modelIndex];
            // Besides the instance index, the register column must be below the model's
            // RegistersCount, or false is returned.
            if (regIndex >= model.RegistersCount)
            {
                return false;
            }
            return model.SetRegisterValue(regName, regIndex, endIndex, beginIndex, value);
        }

        public ushort GetInstanceRegisterValue(int modelIndex, int regIndex, string regName, byte beginIndex, byte endIndex)
        {
            if (modelIndex >= manyInstances.Count)
            {
                return 0;
            }
            var model = manyInstances[modelIndex];
            if (regIndex >= model.RegistersCount)
            {
                return 0;
            }
            return model.GetRegisterValue(regName, regIndex, endIndex, beginIndex);
        }

        internal ChipModel GetChipModelByIndex(int instanceIndex)
        {
            // There is no bounds check, so an invalid index throws ArgumentOutOfRangeException.
            return manyInstances[instanceIndex];
        }

        internal object GetRegisterViewByIndex(int index)
        {
            // An index with no stored view throws KeyNotFoundException.
            return manyPartRegGrids[index];
        }

        public void SetRegistersDataGrid(int instanceIndex, object eObj)
        {
            // Storing a view for an index always marks it enabled and replaces any earlier view.
            if (manyPartRegGrids.ContainsKey(instanceIndex))
            {
                manyPartRegGrids[instanceIndex] = eObj;
                manyPartRegGridEnabledMap[instanceIndex] = true;
            }
            else
            {
                manyPartRegGrids.Add(instanceIndex, eObj);
                manyPartRegGridEnabledMap.Add(instanceIndex, true);
            }
        }

        public void SetRegistersDataGridEnabled(int instanceIndex, bool v)
        {
            // The indexer adds the flag even when no view was stored for that index.
            manyPartRegGridEnabledMap[instanceIndex] = v;

        }
    }
}
