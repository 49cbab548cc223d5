/*
 * Pairs a display name with any data object and raises PropertyChanged on each assignment;
 * equality and hashing depend on Data alone, so items with different names but equal Data compare
 * equal.
 */
using System.ComponentModel;
using System;

namespace RalsaTia.Common
{
    public class SimpleDataSourceItem : INotifyPropertyChanged
    {
        string m_Name;
        object m_Data;

        /// <summary>
        /// No handler can be attached yet, so these assignments raise no event.
        /// </summary>
        public SimpleDataSourceItem(string name, object data)
        {
            this.Name = name;
            this.Data = data;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                // The event fires on every assignment, even when the new value matches the old
                // one.
                m_Name = value;
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Name"));
            }
        }

        public object Data
        {
            get
            {
                return m_Data;
            }
            set
            {
                m_Data = value;
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Data"));
            }
        }

        public override bool Equals(object obj)
        {
            if (!(obj is SimpleDataSourceItem))
            {
                return false;
            }
            SimpleDataSourceItem o = obj as SimpleDataSourceItem;
            // With null Data the item equals no other item.
            if (this.Data == null)
            {
                return false;

            }
            return this.Data.Equals(o.Data);
        }

        public override int GetHashCode()
        {

            // Hashing follows Data so items equal by Data share a hash; null Data falls back to
            // the reference hash.
            return this.Data == null ? base.GetHashCode() : this.Data.GetHashCode();
        }
    }
}
