/*
 * Attached properties that bind a WPF ToggleButton to one device channel and one virtual channel
 * group, and keep the button's checked state and the group's membership in step in both
 * directions. When either the group or the channel property is set, the button is checked if the
 * channel is already in the group. Wire then subscribes the button's Checked and Unchecked events
 * and the group's CollectionChanged event. Checking moves the channel into the group under
 * per-kind rules: an analog input group keeps only the checked channel, and a digital group keeps
 * one channel per parent device. Unchecking takes the channel out, and group changes made
 * elsewhere flow back through CollectionChanged, which checks or unchecks the button and sets the
 * channel's IsEnabled or Trigger.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls.Primitives;
using RetDriver.Info;
using RetDriver.Info.Base;
using IInfoBase = RetDriver.Info.Base.IInfo;


namespace DranoVan.RetomConfig.Base
{
    /// <summary>
    /// Holds only static members. Per-button state lives in attached properties on each button; the
    /// one exception is _retomInfo, which all buttons share.
    /// </summary>
    internal class AttachedToggleButtonBehavior
    {
        #region Private

        /// <summary>
        /// Shared by every button, so each change of AttachedRetomInfo on any ToggleButton
        /// overwrites it and it holds only the latest value.
        /// </summary>
        private static IInfoBase _retomInfo = null;

        #endregion

        #region VirtualList

        /// <summary>
        /// The virtual group the button's channel can join. It is typed object so it can hold any
        /// of the four group kinds: analog output, analog input, digital output or digital input.
        /// </summary>
        public static readonly DependencyProperty AttachedVirtualChanelProperty =
            DependencyProperty.RegisterAttached("AttachedVirtualChanel", typeof(object), typeof(AttachedToggleButtonBehavior), new UIPropertyMetadata(null, OnAttachedVirtualChanelPropertyChanged));
        public static void SetAttachedVirtualChanel(DependencyObject obj, object value)
        {
            obj.SetValue(AttachedVirtualChanelProperty, value);
        }
        public static object GetAttachedVirtualChanel(DependencyObject obj)
        {
            return obj.GetValue(AttachedVirtualChanelProperty);
        }

        /// <summary>
        /// Runs when the group is assigned. If the channel isn't set yet it is null, neither type
        /// test matches and nothing is wired; OnAttachedRetomChanelChanged does that work once the
        /// channel arrives. A group that lacks the channel leaves IsChecked as it was.
        /// </summary>
        private static void OnAttachedVirtualChanelPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            //访问ToogleButton
            ToggleButton toggleButton = dependencyObject as ToggleButton;
            if (toggleButton == null)
            {
                return;
            }

            object virtualchanel = e.NewValue;
            // Both property callbacks wire the button, whichever is set second. Wire first undoes
            // any earlier wiring, so running both still leaves one set of handlers.
            object chanel = GetAttachedRetomChanel(toggleButton);
            // The channel's kind picks which groups are accepted: an analog channel goes with an
            // analog group and a digital channel (IDigitalData) with a digital group. A mismatched
            // pair is ignored.
            if (chanel is IAnalogInfo)  //类型转换
            {
                if (virtualchanel is VirtualAnalogOutputInfo chanellist)
                {
                    //是否选中
                    foreach (IAnalogInfo item in chanellist)
                    {
                        // == compares references here, since the operands are an interface and
                        // object, so only the same channel instance matches.
                        if (item == chanel)
                        {
                            toggleButton.IsChecked = true;
                        }
                    }

                    //选中改变事件
                    Wire(toggleButton, chanellist);
                }
                else if (virtualchanel is VirtualAnalogInputInfo chanellist2)
                {
                    foreach (IAnalogInfo item2 in chanellist2)
                    {
                        if (item2 == chanel)
                        {
                            toggleButton.IsChecked = true;
                        }
                    }

                    Wire(toggleButton, chanellist2);
                }

            }
            else if (chanel is IDigitalData)
            {
                if (virtualchanel is VirtualDigitalOutputInfo)
                {
                    foreach (DigitalOutputInfo item in (VirtualDigitalOutputInfo)virtualchanel)
                    {
                        if (item == chanel)
                        {
                            toggleButton.IsChecked = true;
                        }
                    }

                    Wire(toggleButton, (VirtualDigitalOutputInfo)virtualchanel);
                }
                else if (virtualchanel is VirtualDigitalInputInfo)
                {
                    foreach (DigitalInputInfo item in (VirtualDigitalInputInfo)virtualchanel)
                    {
                        if (item == chanel)
                        {
                            toggleButton.IsChecked = true;
                        }
                    }

                    Wire(toggleButton, (VirtualDigitalInputInfo)virtualchanel);
                }
            }
        }




        #endregion


        #region Retom

        /// <summary>
        /// Per-button device info. CheckedChanged reads it to reach all of the device's analog
        /// input groups and falls back to Info.RetomInfo when it is unset.
        /// </summary>
        public static readonly DependencyProperty AttachedRetomInfoProperty =
            DependencyProperty.RegisterAttached("AttachedRetomInfo", typeof(IInfoBase), typeof(AttachedToggleButtonBehavior), new UIPropertyMetadata(null, OnAttachedRetomInfoPropertyChanged));
        public static void SetAttachedRetomInfo(DependencyObject obj, IInfoBase value)
        {
            obj.SetValue(AttachedRetomInfoProperty, value);
        }
        public static IInfoBase GetAttachedRetomInfo(DependencyObject obj)
        {
            return (IInfoBase)obj.GetValue(AttachedRetomInfoProperty);
        }

        /// <summary>
        /// Ignores targets that aren't ToggleButtons; for a button, it copies the new value into
        /// the static _retomInfo.
        /// </summary>
        private static void OnAttachedRetomInfoPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            //访问ToogleButton
            ToggleButton toggleButton = dependencyObject as ToggleButton;
            if (toggleButton == null)
            {
                return;
            }

            //获取传递过来的数据
            _retomInfo = (IInfoBase)e.NewValue;
        }


        /// <summary>
        /// Holds a Retom value on the button, readable through GetAttachedRetom.
        /// </summary>
        public static readonly DependencyProperty AttachedRetomProperty =
            DependencyProperty.RegisterAttached("AttachedRetom", typeof(Retom), typeof(AttachedToggleButtonBehavior), new UIPropertyMetadata(null, OnAttachedRetomChanged));

        public static void SetAttachedRetom(DependencyObject obj, Retom value)
        {
            obj.SetValue(AttachedRetomProperty, value);
        }
        public static Retom GetAttachedRetom(DependencyObject obj)
        {
            return (Retom)obj.GetValue(AttachedRetomProperty);
        }

        private static void OnAttachedRetomChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            //访问ToogleButton
            ToggleButton toggleButton = dependencyObject as ToggleButton;
            if (toggleButton == null)
            {
                return;
            }
        }



        #endregion

        #region RetomChanel

        /// <summary>
        /// The device channel this button stands for. Its change callback does from the channel
        /// side what OnAttachedVirtualChanelPropertyChanged does from the group side.
        /// </summary>
        public static readonly DependencyProperty AttachedRetomChanelProperty =
            DependencyProperty.RegisterAttached("AttachedRetomChanel", typeof(object), typeof(AttachedToggleButtonBehavior), new UIPropertyMetadata(null, OnAttachedRetomChanelChanged));

        public static void SetAttachedRetomChanel(DependencyObject obj, object value)
        {
            obj.SetValue(AttachedRetomChanelProperty, value);
        }
        public static object GetAttachedRetomChanel(DependencyObject obj)
        {
            return obj.GetValue(AttachedRetomChanelProperty);
        }

        /// <summary>
        /// Runs when the channel is assigned. Unlike the group callback, it doesn't test the
        /// channel's type; the group's type alone picks the branch. Example: the group holds [A, B]
        /// and the channel is set to B, so the button is checked and then wired to that group.
        /// </summary>
        private static void OnAttachedRetomChanelChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            //访问ToogleButton
            ToggleButton toggleButton = dependencyObject as ToggleButton;
            if (toggleButton == null)
            {
                return;
            }

            //获取传递过来的数据
            object virtualchanel = GetAttachedVirtualChanel(toggleButton);

            // If no group is set yet, no branch matches and wiring waits for the group callback.
            if (virtualchanel is VirtualAnalogOutputInfo)
            {
                //是否选中
                VirtualAnalogOutputInfo chanellist = (VirtualAnalogOutputInfo)virtualchanel;
                foreach (IAnalogInfo item in chanellist)
                {
                    if (item == e.NewValue)
                    {
                        toggleButton.IsChecked = true;
                    }
                }

                //选中改变事件
                Wire(toggleButton, chanellist);
            }
            else if (virtualchanel is VirtualAnalogInputInfo)
            {
                VirtualAnalogInputInfo chanellist = (VirtualAnalogInputInfo)virtualchanel;

                foreach (IAnalogInfo item in chanellist)
                {
                    if (item == e.NewValue)
                    {
                        toggleButton.IsChecked = true;
                    }
                }


                Wire(toggleButton, chanellist);
            }
            else if (virtualchanel is VirtualDigitalOutputInfo)
            {
                foreach (DigitalOutputInfo item in (VirtualDigitalOutputInfo)virtualchanel)
                {
                    if (item == e.NewValue)
                    {
                        toggleButton.IsChecked = true;
                    }
                }

                Wire(toggleButton, (VirtualDigitalOutputInfo)virtualchanel);
            }
            else if (virtualchanel is VirtualDigitalInputInfo)
            {
                foreach (DigitalInputInfo item in (VirtualDigitalInputInfo)virtualchanel)
                {
                    if (item == e.NewValue)
                    {
                        toggleButton.IsChecked = true;
                    }
                }

                Wire(toggleButton, (VirtualDigitalInputInfo)virtualchanel);
            }
        }
        #endregion

        #region CommonFunc

        /// <summary>
        /// Undoes a button's earlier wiring, kept on the button, so that a button bound again
        /// listens to its new group alone and has one Checked and one Unchecked handler.
        /// </summary>
        private static readonly DependencyProperty UnwireProperty =
            DependencyProperty.RegisterAttached("Unwire", typeof(Action), typeof(AttachedToggleButtonBehavior));

        /// <summary>
        /// Checking and unchecking the button change the group, and changes of the group update
        /// the button.
        /// </summary>
        private static void Wire(ToggleButton toggleButton, INotifyCollectionChanged chanellist)
        {
            (toggleButton.GetValue(UnwireProperty) as Action)?.Invoke();

            // The handlers are kept in locals so the unwire action can remove these same delegate
            // instances. A new lambda at -= would not match, and the old handler would stay
            // subscribed.
            RoutedEventHandler isChecked = (sender, args) => CheckedChanged(toggleButton);
            RoutedEventHandler isUnchecked = (sender, args) => UnCheckedChanged(toggleButton);
            NotifyCollectionChangedEventHandler collectionChanged = (sender, args) => CollectionChanged(toggleButton, args);
            toggleButton.Checked += isChecked;
            toggleButton.Unchecked += isUnchecked;
            // Through this handler the group keeps a reference to the button until the button is
            // unwired.
            chanellist.CollectionChanged += collectionChanged;
            // The stored action captures this group. A later Wire to another group therefore
            // unsubscribes from the old group, not the new one.
            toggleButton.SetValue(UnwireProperty, new Action(() =>
            {
                toggleButton.Checked -= isChecked;
                toggleButton.Unchecked -= isUnchecked;
                chanellist.CollectionChanged -= collectionChanged;
            }));
        }

        /// <summary>
        /// Handles Checked by moving the channel into the button's group under that group kind's
        /// rules. Each Remove or Add raises CollectionChanged on every button wired to the affected
        /// group, and that is how other buttons get unchecked.
        /// </summary>
        private static void CheckedChanged(ToggleButton button)
        {
            if (button == null)
            {
                return;
            }

            //获取传递过来的数据
            object virtualchanel = GetAttachedVirtualChanel(button);
            object chanel = GetAttachedRetomChanel(button);
            if (chanel == null)
            {
                return;
            }

            //获得装置参数
            IInfoBase retomInfo = GetAttachedRetomInfo(button);
            // Only the analog input branch uses this, to scan every analog input group of the
            // device.
            if (retomInfo == null) retomInfo = Info.RetomInfo;

            //是否选中
            if (virtualchanel is VirtualAnalogOutputInfo)
            {
                //类型转换
                VirtualAnalogOutputInfo virtualchanellist = virtualchanel as VirtualAnalogOutputInfo;
                AnalogOutputInfo retomAnalogOutputChanel = chanel as AnalogOutputInfo;
                if (virtualchanellist != null)
                {
                    foreach (IAnalogInfo item in virtualchanellist)
                    {
                        if (item == chanel)
                        {
                            // Setting IsChecked = true from CollectionChanged or a property
                            // callback raises Checked again; returning here keeps a channel that
                            // is already in the group from being removed and re-added. Example:
                            // code elsewhere adds A to the group, CollectionChanged checks A's
                            // button, and this handler finds A and returns.
                            if (button.IsChecked == true) return;
                        }
                    }

                    //只要从虚拟合集中删除retomAnalogOutputChanel就行了, ParentRetom可以为空
                    if (retomAnalogOutputChanel.Parent != null) retomAnalogOutputChanel.Parent.Remove(retomAnalogOutputChanel);
                    // The Remove from the old Parent above runs before this Add. Buttons wired to
                    // the old group uncheck and clear IsEnabled first, then the Add's
                    // CollectionChanged sets IsEnabled true. In the reverse order the channel
                    // would end up disabled.
                    if (button.IsChecked == true)
                    {
                        //第一个通道,设置通道数据类型
                        if (virtualchanellist.Count == 0 && virtualchanellist.SourceType != retomAnalogOutputChanel.SourceType)
                        {
                            virtualchanellist.SourceType = retomAnalogOutputChanel.SourceType;
                            virtualchanellist.VirtualType = VirtualTypeEnum.RetomAnalogChannel;
                            virtualchanellist.Union = AnalogDataUnionEnum.FloatUnion;
                        }
                        virtualchanellist.Add(retomAnalogOutputChanel);
                        //根据retomAnalogOutputInfo的类型重新设置 SourceType的值,因为传入的virtualchanel是在graphcanvas中生成的，不具备类型，类型通过combox选择
                        if (virtualchanellist.IsEnabled != true) virtualchanellist.IsEnabled = true;
                    }
                }
            }
            else if (virtualchanel is VirtualAnalogInputInfo)
            {
                // An analog input group ends up holding only this channel, so checking one
                // channel's button drops the others and their buttons uncheck like radio buttons.
                VirtualAnalogInputInfo virtualchanellist = virtualchanel as VirtualAnalogInputInfo;

                if (virtualchanellist != null)
                {
                    //虚拟合集中不重复
                    foreach (IAnalogInfo item in virtualchanellist)
                    {
                        if (item == chanel)
                        {
                            if (button.IsChecked == true) return;
                        }
                    }

                    //从虚拟合集中删除retomAnalogInputChanel
                    foreach (AnalogInputInfo item in retomInfo.VirtualAnalogInputChanels)
                    {
                        //检查只要有这个这个通道，删除,因为虚拟合集中不重复
                        foreach (IAnalogInfo item2 in (VirtualAnalogInputInfo)item)
                        {
                            // Break follows Remove at once so the changed group isn't enumerated
                            // again. This removes one occurrence per group.
                            if (item2 == chanel)
                            {
                                ((VirtualAnalogInputInfo)item).Remove(item2);
                                break;
                            }
                        }
                    }


                    if (button.IsChecked == true) virtualchanellist.Add((AnalogInputInfo)chanel);

                    //确保虚拟合集中只有一个通道，有可能多个相同通道
                    for (int i = virtualchanellist.Count - 1; i >= 0; i--)
                    {
                        // Walks backward so that RemoveAt doesn't shift indexes still to be
                        // visited. Example: [A, B] plus checked C gives [A, B, C]; i=2 keeps C,
                        // i=1 drops B, i=0 drops A, leaving [C]. Every entry equal to the channel
                        // stays.
                        if (virtualchanellist[i] != chanel) virtualchanellist.RemoveAt(i);
                    }
                }
            }
            else if (virtualchanel is VirtualDigitalOutputInfo)
            {
                // A digital output group keeps one channel per parent device, matched by
                // ParentRetom.GUID. Channels of other devices stay in the group.
                DigitalOutputInfo retomDigitalOutputChanel = chanel as DigitalOutputInfo;
                VirtualDigitalOutputInfo virtualchanellist = virtualchanel as VirtualDigitalOutputInfo;

                if (virtualchanellist != null && retomDigitalOutputChanel != null)
                {

                    // Detaches the channel from whichever group holds it, which may be this one,
                    // before adding it again.
                    if (retomDigitalOutputChanel.Parent != null) retomDigitalOutputChanel.Parent.Remove(retomDigitalOutputChanel);
                    if (button.IsChecked == true)
                    {
                        virtualchanellist.Add(retomDigitalOutputChanel);
                        retomDigitalOutputChanel.IsEnabled = true;
                    }

                    //虚拟合集中只有一个retomDigitalOutputChanel,如果合集中有相同的retomDigitalOutputChanel，自动全部删除，
                    var same = virtualchanellist.Where(p => p.ParentRetom.GUID.Equals(retomDigitalOutputChanel.ParentRetom.GUID) && p != retomDigitalOutputChanel).ToList();
                    // same is copied with ToList first, so removing entries doesn't disturb the
                    // query being read. Example: group [X1, Y1] for devices X and Y; checking X2
                    // gives [X1, Y1, X2], same = [X1], and the result is [Y1, X2].
                    if(same.Count > 0){ foreach(var item in same) virtualchanellist.Remove(item); }


                }
            }
            else if (virtualchanel is VirtualDigitalInputInfo)
            {
                DigitalInputInfo retomDigitalInputChanel = chanel as DigitalInputInfo;
                VirtualDigitalInputInfo virtualchanellist = virtualchanel as VirtualDigitalInputInfo;

                // Does nothing when the channel already belongs to this group, so a repeated
                // Checked doesn't remove the channel and add it back.
                if (virtualchanellist != null && retomDigitalInputChanel != null && virtualchanellist != retomDigitalInputChanel.Parent)
                {

                    if (retomDigitalInputChanel.Parent != null) retomDigitalInputChanel.Parent.Remove(retomDigitalInputChanel);
                    if (button.IsChecked == true)
                    {
                        virtualchanellist.Add(retomDigitalInputChanel);
                        retomDigitalInputChanel.IsEnabled = true;
                    }

                    //虚拟合集中只有一个retomDigitalOutputChanel,如果合集中有相同的retomDigitalOutputChanel，自动全部删除，
                    var same = virtualchanellist.Where(p => p.ParentRetom.GUID.Equals(retomDigitalInputChanel.ParentRetom.GUID) && p != retomDigitalInputChanel).ToList();
                    // Applies the same one-channel-per-device rule as digital outputs.
                    if (same.Count > 0) { foreach (var item in same) virtualchanellist.Remove(item); }
                }
            }
        }

        /// <summary>
        /// Handles Unchecked by taking the channel out of the group. When the uncheck came from
        /// CollectionChanged after a removal, the channel is already gone and the searches find
        /// nothing.
        /// </summary>
        private static void UnCheckedChanged(ToggleButton button)
        {
            if (button == null)
            {
                return;
            }

            //获取传递过来的数据
            object virtualchanel = GetAttachedVirtualChanel(button);
            object chanel = GetAttachedRetomChanel(button);
            if (chanel == null)
            {
                return;
            }

            if (virtualchanel is VirtualAnalogOutputInfo)
            {
                VirtualAnalogOutputInfo virtualchanellist = virtualchanel as VirtualAnalogOutputInfo;
                if (virtualchanellist != null)
                {
                    foreach (IAnalogInfo item in virtualchanellist)
                    {
                        if (item == chanel)
                        {
                            // Remove inside the foreach is followed by break, so the changed group
                            // isn't enumerated again. Only the first occurrence is removed.
                            virtualchanellist.Remove(item);
                            item.IsEnabled = false;
                            // An emptied analog output group is marked disabled, and
                            // CheckedChanged enables it again on the next add.
                            if (virtualchanellist.Count == 0) virtualchanellist.IsEnabled = false;
                            break;
                        }
                    }
                }
            }
            else if (virtualchanel is VirtualAnalogInputInfo)
            {
                VirtualAnalogInputInfo virtualchanellist = virtualchanel as VirtualAnalogInputInfo;
                if (virtualchanellist != null)
                {
                    foreach (IAnalogInfo item in virtualchanellist)
                    {
                        if (item == chanel)
                        {
                            virtualchanellist.Remove(item);
                            item.IsEnabled = false;
                            break;
                        }
                    }
                }
            }
            else if (virtualchanel is VirtualDigitalOutputInfo)
            {
                DigitalOutputInfo retomDigitalOutputChanel = chanel as DigitalOutputInfo;
                VirtualDigitalOutputInfo virtualchanellist = virtualchanel as VirtualDigitalOutputInfo;
                if (virtualchanellist != null)
                {
                    // Matches with Equals here rather than == and removes every match. ToList
                    // copies the matches before any removal.
                    IEnumerable<DigitalOutputInfo> retomDigitalOutputInfo = virtualchanellist.Where(p => p.Equals(retomDigitalOutputChanel));
                    if (retomDigitalOutputInfo.Count() > 0)
                    {
                        foreach (DigitalOutputInfo item in retomDigitalOutputInfo.ToList())
                        {
                            virtualchanellist.Remove(item);
                            item.IsEnabled = false;
                        }
                    }
                }
            }
            else if (virtualchanel is VirtualDigitalInputInfo)
            {
                VirtualDigitalInputInfo virtualchanellist = virtualchanel as VirtualDigitalInputInfo;
                if (virtualchanellist != null)
                {
                    DigitalInputInfo retomDigitalInputChanel = chanel as DigitalInputInfo;
                    // Removes one entry and leaves IsEnabled alone. If the channel was present,
                    // the resulting Remove notification resets its Trigger.
                    virtualchanellist.Remove(retomDigitalInputChanel);
                }
            }
        }

        /// <summary>
        /// Mirrors group changes onto the button and its channel. Only Add, Remove and Reset are
        /// handled; Replace and Move fall through the switch and change nothing.
        /// </summary>
        private static void CollectionChanged(ToggleButton button, NotifyCollectionChangedEventArgs e)
        {
            // If it isn’t the dispatcher thread that got here, bail out
            if (button == null) return;
            if (!button.Dispatcher.CheckAccess()) return;



            //获取传递过来的数据
            object virtualchanel = GetAttachedVirtualChanel(button);
            object chanel = GetAttachedRetomChanel(button);
            if (chanel == null)
            {
                return;
            }

            if (virtualchanel is VirtualAnalogOutputInfo)
            {
                VirtualAnalogOutputInfo virtualchanellist = virtualchanel as VirtualAnalogOutputInfo;
                if (virtualchanellist != null)
                {
                    switch (e.Action)
                    {
                        case NotifyCollectionChangedAction.Remove:
                            // OldItems holds the removed entries. Each one is cast to IAnalogInfo
                            // and compared by reference with the button's channel.
                            foreach (IAnalogInfo item in e.OldItems)
                            {
                                if (item == chanel)
                                {
                                    item.IsEnabled = false;
                                    // Unchecking raises Unchecked, and UnCheckedChanged then finds
                                    // the channel already gone.
                                    button.IsChecked = false;
                                }
                            }
                            break;
                        case NotifyCollectionChangedAction.Add:

                            foreach (IAnalogInfo item in e.NewItems)
                            {
                                if (item == chanel)
                                {
                                    item.IsEnabled = true;
                                    button.IsChecked = true;
                                    // ORs the channel's SourceType into the group's, so the group
                                    // gathers the source types of every channel added while this
                                    // button is wired.
                                    virtualchanellist.SourceType |= item.SourceType;
                                }
                            }
                            break;
                        case NotifyCollectionChangedAction.Reset:
                            // Reset, as raised by Clear, gives no list of removed items. The
                            // button's own checked state therefore decides whether its channel
                            // gets disabled.
                            if (button.IsChecked == true && chanel is IAnalogInfo analogChanel) analogChanel.IsEnabled = false;
                            button.IsChecked = false;
                            break;
                    }
                }


            }
            else if (virtualchanel is VirtualAnalogInputInfo)
            {
                VirtualAnalogInputInfo virtualchanellist = virtualchanel as VirtualAnalogInputInfo;
                if (virtualchanellist != null)
                {
                    switch (e.Action)
                    {
                        case NotifyCollectionChangedAction.Remove:
                            foreach (IAnalogInfo item in e.OldItems)
                            {
                                if (item == chanel)
                                {
                                    item.IsEnabled = false;
                                    button.IsChecked = false;
                                    // Analog input groups are disabled here when emptied, whereas
                                    // analog output groups are disabled in UnCheckedChanged.
                                    if (virtualchanellist.Count == 0) virtualchanellist.IsEnabled = false;
                                }
                            }
                            break;
                        case NotifyCollectionChangedAction.Add:
                            foreach (IAnalogInfo item in e.NewItems)
                            {
                                if (item == chanel)
                                {
                                    // Unlike analog outputs, an added input channel's IsEnabled is
                                    // left as it was.
                                    button.IsChecked = true;
                                    virtualchanellist.SourceType |= item.SourceType;
                                }
                            }
                            break;
                        case NotifyCollectionChangedAction.Reset:
                            if (button.IsChecked == true && chanel is IAnalogInfo analogChanel) analogChanel.IsEnabled = false;
                            button.IsChecked = false;
                            break;
                    }
                }
            }
            else if (virtualchanel is VirtualDigitalOutputInfo)
            {
                VirtualDigitalOutputInfo virtualchanellist = virtualchanel as VirtualDigitalOutputInfo;
                if (virtualchanellist != null)
                {
                    switch (e.Action)
                    {
                        case NotifyCollectionChangedAction.Remove:
                            foreach (DigitalOutputInfo item in e.OldItems)
                            {
                                if (item == chanel)
                                {
                                    // A digital output channel removed one by one has its Trigger
                                    // reset to None, while a Reset of the group only unchecks the
                                    // button.
                                    item.Trigger = DigitalOutputTriggerEnum.None;
                                    button.IsChecked = false;
                                }
                            }
                            break;
                        case NotifyCollectionChangedAction.Add:
                            foreach (DigitalOutputInfo item in e.NewItems)
                            {
                                if (item == chanel)
                                {
                                    button.IsChecked = true;
                                }
                            }
                            break;
                        case NotifyCollectionChangedAction.Reset:
                            button.IsChecked = false;
                            break;
                    }
                }


            }
            else if (virtualchanel is VirtualDigitalInputInfo)
            {
                VirtualDigitalInputInfo virtualchanellist = virtualchanel as VirtualDigitalInputInfo;
                if (virtualchanellist != null)
                {
                    switch (e.Action)
                    {
                        case NotifyCollectionChangedAction.Remove:
                            foreach (DigitalInputInfo item in e.OldItems)
                            {
                                if (item == chanel)
                                {
                                    // As with outputs, an input channel that is removed gets its
                                    // Trigger set to None, while a Reset only unchecks the button.
                                    item.Trigger = InputTriggerEnum.None;
                                    button.IsChecked = false;
                                }
                            }
                            break;
                        case NotifyCollectionChangedAction.Add:
                            foreach (DigitalInputInfo item in e.NewItems)
                            {
                                if (item == chanel)
                                {
                                    button.IsChecked = true;
                                }
                            }
                            break;
                        case NotifyCollectionChangedAction.Reset:
                            button.IsChecked = false;
                            break;
                    }
                }


            }

        }

        #endregion

    }
}
