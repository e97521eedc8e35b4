/*
 * Keeps context menu items in step with their commands. Setting the OpenUpdate attached property
 * to true on a ContextMenu hooks its Loaded and Opened events. On later loads the ItemsSource
 * binding is re-read, and on each opening every item's command, down through its sub-items, raises
 * CanExecuteChanged. UpdateContextMenuEnabled works instead on the generated MenuItem containers
 * and sets IsEnabled directly from the commands' CanExecute results.
 */
namespace SelleVan.Common
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public static class ContextMenuHelper
    {
        public static DependencyProperty OpenUpdateProperty = DependencyProperty.RegisterAttached("OpenUpdate",
                                            typeof(bool),
                                            typeof(ContextMenuHelper),
                                            new FrameworkPropertyMetadata(false, OpenUpdate));

        public static bool GetOpenUpdate(DependencyObject obj)
        {
            return (bool)obj.GetValue(OpenUpdateProperty);
        }

        public static void SetOpenUpdate(DependencyObject obj, bool value)
        {
            obj.SetValue(OpenUpdateProperty, value);
        }

        /// <summary>
        /// Only a change to true on a ContextMenu attaches the handlers; other targets and false
        /// values are ignored, and nothing here detaches them.
        /// </summary>
        private static void OpenUpdate(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            ContextMenu menu = target as ContextMenu;
            if (null != menu && null != e.NewValue && true == (bool)e.NewValue)
            {
                menu.Loaded += element_Loaded;
                menu.Opened += element_Opened;
            }
        }

        /// <summary>
        /// Tag serves as a seen-before flag. The first load only sets it to true; later loads find
        /// a Boolean there and push the ItemsSource binding's source value to the menu again. Any
        /// Tag value the menu already had is overwritten.
        /// </summary>
        private static void element_Loaded(object sender, RoutedEventArgs e)
        {
            ContextMenu menu = sender as ContextMenu;
            if (menu.Tag is Boolean)
            {
                BindingExpression be = menu.GetBindingExpression(ContextMenu.ItemsSourceProperty);
                if (null != be)
                {
                    be.UpdateTarget();
                }
            }
            menu.Tag = true;
        }

        private static void element_Opened(object sender, RoutedEventArgs e)
        {
            ContextMenu menu = sender as ContextMenu;
            UpdateContextMenu(menu);
        }

        public static void UpdateContextMenu(ContextMenu menu)
        {
            if (null == menu)
            {
                return;
            }
            foreach (Object item in menu.Items)
            {
                if (null != item)
                {
                    UpdateContextMenuState(item);
                }
            }
        }

        /// <summary>
        /// Handles both generated MenuItem containers and MenuItemSource data items. For each, a
        /// CompositeCommand or DelegateCommand&lt;Object&gt; raises CanExecuteChanged, and then the
        /// children are visited recursively; commands of other types are left alone.
        /// </summary>
        private static void UpdateContextMenuState(Object obj)
        {
            if (null != obj && obj is MenuItem)
            {
                MenuItem item = obj as MenuItem;
                CompositeCommand composite = item.Command as CompositeCommand;
                if (null != composite)
                {
                    composite.RaiseCanExecuteChanged();
                }
                DelegateCommand<Object> command = item.Command as DelegateCommand<Object>;
                if (null != command)
                {
                    command.RaiseCanExecuteChanged();
                }
                if (null != item.Items)
                {
                    foreach (var subItem in item.Items)
                    {
                        UpdateContextMenuState(subItem);
                    }
                }
            }
            if (null != obj && obj is MenuItemSource)
            {
                MenuItemSource item = obj as MenuItemSource;
                CompositeCommand composite = item.Command as CompositeCommand;
                if (null != composite)
                {
                    composite.RaiseCanExecuteChanged();
                }
                DelegateCommand<Object> command = item.Command as DelegateCommand<Object>;
                if (null != command)
                {
                    command.RaiseCanExecuteChanged();
                }
                if (null != item.Items)
                {
                    // The typed foreach casts each child, so a MenuItemSource's Items must contain
                    // only MenuItemSource objects.
                    foreach (MenuItemSource subItem in item.Items)
                    {
                        UpdateContextMenuState(subItem);
                    }
                }
            }
        }

        /// <summary>
        /// Expects menu.Items to hold MenuItemSource objects, because the foreach casts them; items
        /// whose containers are not generated yet are skipped.
        /// </summary>
        public static void UpdateContextMenuEnabled(ContextMenu menu)
        {
            foreach (MenuItemSource child in menu.Items)
            {
                MenuItem temp = menu.ItemContainerGenerator.ContainerFromItem(child) as MenuItem;
                if (null != temp)
                {
                    UpdateMenuItemEnabled(temp);
                }
            }
        }

        /// <summary>
        /// Children are updated before the menu's own state. Sub-item containers may not exist
        /// until the submenu is generated, so a StatusChanged handler repeats the child update once
        /// generation finishes.
        /// </summary>
        private static void UpdateMenuItemEnabled(MenuItem menu)
        {
            if (null != menu)
            {
                if (menu.Items.Count > 0)
                {
                    menu.ItemContainerGenerator.StatusChanged += (sd, e) =>
                    {
                        var generator = sd as System.Windows.Controls.ItemContainerGenerator;
                        if (generator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                        {
                            foreach (MenuItemSource child in menu.Items)
                            {
                                MenuItem temp = menu.ItemContainerGenerator.ContainerFromItem(child) as MenuItem;
                                if (null != temp)
                                {
                                    UpdateMenuItemEnabled(temp);
                                }
                            }
                        }
                    };
                    foreach (MenuItemSource item in menu.Items)
                    {
                        MenuItem subItem = menu.ItemContainerGenerator.ContainerFromItem(item) as MenuItem;
                        if (null != subItem)
                        {
                            UpdateMenuItemEnabled(subItem);
                        }
                    }
                }
                // A menu with its own command follows that command's CanExecute result.
                if (null != menu.Command)
                {
                    menu.IsEnabled = menu.Command.CanExecute(menu.CommandParameter);
                }
                else
                {
                    // A parent without a command is enabled if at least one sub-item's command can
                    // execute with its parameter. Sub-items without a command count as not
                    // executable, so a parent whose sub-items have no commands stays disabled. The
                    // check reads the MenuItemSource commands, not the children's IsEnabled.
                    if (menu.Items.Count > 0)
                    {
                        menu.IsEnabled = false;
                        foreach (MenuItemSource item in menu.Items)
                        {
                            if (null != item.Command)
                            {
                                menu.IsEnabled = item.Command.CanExecute(item.CommandParameter);
                                if (menu.IsEnabled)
                                {
                                    menu.IsEnabled = item.Command.CanExecute(item.CommandParameter);
                                }
                                if (menu.IsEnabled)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A menu with neither a command nor items is disabled.
                        menu.IsEnabled = false;
                    }
                }
            }
        }
    }
}
