/*
 * Describes, for each UI control type T, how to generate and bind that control, using chained
 * calls that each return the same item. Each typed delegate a caller supplies is wrapped in an
 * object-typed one that first checks the control's runtime type. This lets the rule be stored
 * behind IUIUniqueGenRuleItem and applied to plain objects. A type mismatch is handled differently
 * per part: binding and event wrappers throw, property accessors report an error through
 * MessageCenter and do nothing, and the panel variant skips the call. The panel subclass adds
 * delegates for adding, removing and clearing child elements.
 */
using RalsaTia.Common;
using RalsaTia.Diagnostics;
using System;
using System.Collections.Generic;

namespace RalsaTia.Common {
    public class UIUniqueGenRuleItem<T> : IUIUniqueGenRuleItem where T : class {

        #region Constructor
        /// <summary>
        /// Setting ControlType also fills ControlName from Type.Name, so for T of string the name
        /// is "String".
        /// </summary>
        public UIUniqueGenRuleItem() {
            this.ControlType = typeof(T);
            this.EventHanderApplyers = new List<EventHanderApplyItem>();
            this.PropertiesAccessors = new Dictionary<string, PropertyAccessor>();
        }
        #endregion Constructor
        #region Methods
        /// <summary>
        /// Stores the typed action as the Action&lt;object&gt; kept in PerformAction; a later call
        /// replaces the earlier one.
        /// </summary>
        public UIUniqueGenRuleItem<T> SetPerformAction(Action<T> action) {
            PerformAction = DelegateUtils.ToNotGenericAction<T>(action);
            return this;
        }
        /// <summary>
        /// Only one binding behaviour is kept, and calling again replaces it. After the type check,
        /// a null returnFunc makes the getter return null and a null setValueAction makes the
        /// setter do nothing.
        /// </summary>
        public UIUniqueGenRuleItem<T> SetBindingBehaviour(string evName, Func<T, object> returnFunc, Action<T, object> setValueAction) {
            BindingBehaviourItem = new UIBindingBehaviourItem(evName, src => {
                if (src is T == false) {
                    throw Exceptions.ArgumentInvaild("绑定命令返回行为的源对象类型不匹配", "T src");
                }
                return returnFunc?.Invoke(src as T);
            }, (src, val) => {
                if (src is T == false) {
                    throw Exceptions.ArgumentInvaild("绑定命令设值行为的源对象类型不匹配", "T src");
                }
                setValueAction?.Invoke(src as T, val);
            });
            return this;
        }
        /// <summary>
        /// Applyers build up in call order, and several may share one event name; callback is
        /// stored with each applyer and defaults to null.
        /// </summary>
        public UIUniqueGenRuleItem<T> AddEventHandlerApplyer(string evName, Action<T, CustomEventHandler> handlerApplyer, CustomEventHandler callback = null) {
            EventHanderApplyers.Add(new EventHanderApplyItem(evName, (src, evh) => {
                if (src is T == false)
                    throw Exceptions.InvalidOperation("对象的类型不匹配 源对象："
                                                 + src.GetType().Name +
                                                  " 目标对象：" + typeof(T).Name);
                handlerApplyer?.Invoke(src as T, evh);
            }, callback));
            return this;
        }
        public UIUniqueGenRuleItem<T> AddCustomProperty<TData>(string propName,
               Action<T, TData> setter, Func<T, TData> getter,
               Func<string, TData> cfgConvertor = null) {
            // On a duplicate property name it logs an error and keeps the first accessor.
            if (PropertiesAccessors.ContainsKey(propName)) {
                MessageCenter.PushMessageByType("自定义属性的键已经存在，属性名：" + propName, EMessageClass.Error);
                return this;
            }
            PropertiesAccessors.Add(propName, new PropertyAccessor((src, val) => {
                if (src is T == false) {
                    MessageCenter.PushMessageByType("自定义属性的源类型或目标类型不匹配，属性名：" + propName, EMessageClass.Error);
                } else {
                    // With a converter the value is first turned into a string, so config text
                    // such as "12" can feed an int TData. Without a converter the value must
                    // already be a TData.
                    if (cfgConvertor != null) {
                        setter?.Invoke(src as T, cfgConvertor(val.ToString()));
                    } else if (val is TData) {
                        setter?.Invoke(src as T, (TData)val);
                    } else {
                        MessageCenter.PushMessageByType("自定义属性的源数据类型或目标数据类型不匹配，属性名：" + propName, EMessageClass.Error);
                    }
                }
            }, (src) => {
                // On a type mismatch the getter logs an error and returns null.
                if (src is T == false) {
                    MessageCenter.PushMessageByType("自定义属性的源类型或目标数据类型不匹配，属性名：" + propName, EMessageClass.Error); return null;
                } else {
                    return getter(src as T);
                }
            }));
            return this;
        }
        #endregion Methods
        #region Properties
        private Type m_ControlType;
        private string m_ControlName;
        public string ControlName => m_ControlName;
        public Type ControlType {
            get => m_ControlType;
            private set {
                m_ControlType = value;
                m_ControlName = m_ControlType.Name;
            }
        }
        public Action<object> PerformAction { get; private set; }
        public List<EventHanderApplyItem> EventHanderApplyers { get; }
        public UIBindingBehaviourItem BindingBehaviourItem { get; private set; }
        public Dictionary<string, PropertyAccessor> PropertiesAccessors { get; }
        #endregion Properties
    }
    /// <summary>
    /// Each action runs only when both the panel and the element have the expected types; otherwise
    /// the call is silently ignored.
    /// </summary>
    public sealed class UIUniqueGenRulePanelItem<TPanel, TElement> : UIUniqueGenRuleItem<TPanel>, IUIUniqueGenRulePaneltem where TPanel : class where TElement : class {
        public UIUniqueGenRulePanelItem(Action<TPanel, TElement> addElemAction, Action<TPanel, TElement> remElemAction, Action<TPanel> clearControlsAction) {
            PanelAddAction = (panel, elem) => {
                if (panel is TPanel && elem is TElement) {
                    addElemAction?.Invoke(panel as TPanel, elem as TElement);
                }
            };
            PanelRemoveAction = (panel, elem) => {
                if (panel is TPanel && elem is TElement) {
                    remElemAction?.Invoke(panel as TPanel, elem as TElement);
                }
            };
            PanelClearAction = panel => {
                if (panel is TPanel) {
                    clearControlsAction?.Invoke(panel as TPanel);
                }
            };
        }
        public BetweenObjectsAction PanelAddAction { get; }
        public BetweenObjectsAction PanelRemoveAction { get; }
        public Action<object> PanelClearAction { get; }
    }
}
