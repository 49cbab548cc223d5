/*
 * Builds and wires a register grid for a UI element. PartElementsApplyFactory hands out the
 * applyer for a part name. RegisterDataGridApplyer lays out the grid, fills one row per register
 * from the chip chosen by instanceIndex, and hooks edits so a changed cell writes the whole 16-bit
 * register back to that chip. A per-instance event locker in DomainCurrent gates the edit handler,
 * so cell writes made while it is set are ignored.
 */
using System;
using System.Collections.Generic;
using RalsaTia.Common;
using Exceptions = RalsaTia.Diagnostics.Exceptions;
using RalsaTia.Data;
using RalsaTia.Shell;

namespace RalsaTia.Core
{
    internal class PartElementsApplyFactory : SingletonInternal<PartElementsApplyFactory>
    {
        /// <summary>
        /// Lookup is by exact, case-sensitive name; "REGISTERS" is the only entry, and one applyer
        /// instance is shared by every caller.
        /// </summary>
        private static readonly Dictionary<string, IPartElementApplyer> ApplyersMap = new Dictionary<string, IPartElementApplyer>()
        {
            { "REGISTERS", new RegisterDataGridApplyer() }
        };

        public IPartElementApplyer GetApplyer(string name)
        {
            if (ApplyersMap.ContainsKey(name))
            {
                return ApplyersMap[name];
            }

            // Unknown names throw rather than return null.
            throw Exceptions.KeyNotFound("未能寻找到满足的内部元素类型", name);
        }
    }

    internal class RegisterDataGridApplyer : IPartElementApplyer
    {
        public bool Apply(UIGenerateRule genRule, UIContainer container, UIElement e, int instanceIndex, ref object eObj)
        {
            var dsRule = genRule.DefaultDataGridRule;
            var settingItem = genRule.CommonSettingItem;

            SingletonInternal<UIEngineCore>.Instance.ApplyLayout(genRule.CommonSettingItem, container, e, e.Width, e.Height, ref eObj);

            var regColNames = new string[] { "Index", "R", "G", "B" };
            var eNSize = settingItem.GetSizeMethod(eObj);
            var colWidth = eNSize.Width;

            // Columns are cleared before adding, so a repeated Apply leaves a single set of Index,
            // R, G and B columns.
            dsRule.DataGridColumnsClearAct?.Invoke(eObj);

            for (int i = 0; i < regColNames.Length; i++)
            {
                var colName = regColNames[i];

                dsRule.DataGridAddColumnAct?.Invoke(eObj, "RegCol_" + colName, colName);
                dsRule.DataGridAutoColumnWidthAct?.Invoke(eObj, i, EDataGridColumnAutoWidthMode.Fill);
            }

            // set data
            dsRule.DataGridColumnReadonlyAct?.Invoke(eObj, 0, true);
            // The locker for this instance is released before the model check, so it is unlocked
            // even when false is returned.
            DomainCurrent.SetRegTableEventLocker(instanceIndex, false);
            if (DomainCurrent.CurrentChipModel == null)
            {
                return false;
            }

            HexRGBVItem[] regs = null;
            // instanceIndex chooses the source: a negative value shows the configuration's default
            // values, 0 shows the current chip model, and n above 0 shows the multi-instance model
            // at n - 1.
            if (instanceIndex < 0)
            {
                regs = DomainCurrent.CurrentChipRegistersConfig.DefaultRegisterValues;
            }
            else if (instanceIndex == 0)
            {
                regs = DomainCurrent.CurrentChipModel.GetAllRegisters();
            }
            else
            {
                var model = SingletonInternal<MultiInstancesManager>.Instance.GetChipModelByIndex(instanceIndex - 1);
                regs = model.GetAllRegisters();
            }

            for (int i = 0; i < regs.Length; i++)
            {
                // Each channel is written as four uppercase hex digits, e.g. 26 becomes 001A.
                dsRule.DataGridAddRowAct?.Invoke(eObj, i,
                string.Format("{0:X4}", regs[i].r),
                string.Format("{0:X4}", regs[i].g),
                string.Format("{0:X4}", regs[i].b));
            }

            // The lambda captures instanceIndex, so edits go to the same chip the rows came from.
            dsRule.AddDataChangedEventHandlerMethod?.Invoke(eObj, (s, ev) => DataChangedHandler(s, ev, instanceIndex));
            if (instanceIndex == 0)
            {
                DomainCurrent.SetCurrentRegistersDataGrid(eObj);
                DomainCurrent.SetCurrentRegistersDataGridEnabled(true);
            }
            else if (instanceIndex > 0)
            {
                SingletonInternal<MultiInstancesManager>.Instance.SetRegistersDataGrid(instanceIndex - 1, eObj);
                SingletonInternal<MultiInstancesManager>.Instance.SetRegistersDataGridEnabled(instanceIndex - 1, true);
            }
            return true;
        }

        private void DataChangedHandler(object sender, DataGridDataChangedEventArgs eventArgs, int instanceIndex)
        {
            var islocked = DomainCurrent.GetRegTableEventLocker(instanceIndex);
            if (islocked)
            {
                return;
            }

            // The edited column's index picks the register name from Define.RegsNameList, so that
            // list is ordered like the grid's columns.
            var reg = Define.RegsNameList[eventArgs.Column];
            // The cell text is parsed as base 16 into 16 bits; non-hex text or a value above FFFF
            // is reported and not written.
            ushort value;
            try
            {
                value = Convert.ToUInt16(eventArgs.Value.ToString(), fromBase: 16);
            }
            catch (Exception ex)
            {
                MessageCenter.PushMessageByType("寄存器表格的值无效：" + eventArgs.Value + " \r\n" + ex.Message, EMessageClass.Error);
                // The current chip's grid shows the register again, since later writes merge into
                // its cells.
                if (instanceIndex == 0)
                {
                    // Locking around the reset keeps this write from re-entering the handler, and
                    // the cell gets the register's current value as four hex digits.
                    DomainCurrent.SetRegTableEventLocker(0, true);
                    DomainCurrent.CurrentUIGenerateRule.DefaultDataGridRule.DataGridSetCellValueMethod?.Invoke(sender, eventArgs.Column, eventArgs.Row,
                        string.Format("{0:X4}", DomainCurrent.CurrentChipModel.GetRegisterValue(reg, eventArgs.Row, 15, 0)));
                    DomainCurrent.SetRegTableEventLocker(0, false);
                }
                return;
            }

            if (instanceIndex == 0)
            {
                // Bits 0 to 15 span the whole register, so the parsed value replaces that row's
                // register completely.
                RalsaTiaCore.SetRegisterValue(DomainCurrent.CurrentChipModel, eventArgs.Row, reg, 0, 15, value);
            }
            else if (instanceIndex > 0)
            {
                var chip = SingletonInternal<MultiInstancesManager>.Instance.GetChipModelByIndex(instanceIndex - 1);
                var regSet = SingletonInternal<MultiInstancesManager>.Instance.GetRegisterViewByIndex(instanceIndex - 1);
                RalsaTiaCore.SetRegisterValue(chip, eventArgs.Row, reg, 0, 15, value);
            }
        }
    }
}
