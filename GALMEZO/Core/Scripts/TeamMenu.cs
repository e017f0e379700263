/*
 * Team context menu for the WPF UI. MenuCommand, reached through the Menu property, fills the
 * ContextMenu passed to it with submenus and opens it. Each leaf item carries an AddCommand bound
 * to that panel's team. An AddCommand writes the team's script to an XML file, appends its stored
 * XML fragment to that team's AULs element, saves the file and reloads the script.
 */
using GALMEZO.Properties;
using GALMEZO.Views;
using GALMEZO.Views.Controls;
using System;
using System.Collections.Generic;

using System.Windows.Controls;
using System.Windows.Input;

using System.Linq;
using System.Xml.Linq;

namespace GALMEZO.Core.Scripts
{
    public class TeamMenu
    {
        /// <summary>
        /// Created empty on first access and shared process-wide; nothing shown here fills them.
        /// </summary>
        private static List<MenuItem> auls;
        private static List<MenuItem> turels;

        public static List<MenuItem> Auls
        {
            get
            {
                if (TeamMenu.auls == null)
                {
                    TeamMenu.auls = new List<MenuItem>();
                }
                return TeamMenu.auls;
            }
        }
        public static List<MenuItem> Turels
        {
            get
            {
                if (TeamMenu.turels == null)
                {
                    TeamMenu.turels = new List<MenuItem>();
                }
                return TeamMenu.turels;
            }
        }

        /// <summary>
        /// A new, empty list on each read.
        /// </summary>
        public static List<MenuItem> MenuItems
        {
            get
            {
                return new List<MenuItem>
                {
                };
            }
        }

        public class MenuCommand : ICommand
        {
            /// <summary>
            /// Single stateless instance returned by Menu.
            /// </summary>
            public static readonly MenuCommand Instance = new MenuCommand();

            public event EventHandler CanExecuteChanged;

            public bool CanExecute(object parameter)
            {
                return true;
            }

            /// <summary>
            /// parameter must be a ContextMenu templated by a TeamPanel, otherwise the casts throw.
            /// The items are rebuilt on every call, so each AddCommand captures the team of the
            /// panel that opened the menu.
            /// </summary>
            public void Execute(object parameter)
            {
                ContextMenu menu = (ContextMenu)parameter;
                Team team = ((TeamPanel)menu.TemplatedParent).Team;
                menu.ItemsSource = new List<MenuItem>()
                {
                    new MenuItem()
                    {
                        // Each leaf item passes its header as the title and a fragment string from
                        // the ScriptLibrary resources as the content to add.
                        Header = Resources.menuConnectionAul,
                        ItemsSource = new List<MenuItem>()
                        {
                            new  MenuItem()
                            {
                                Header = Resources.menu_aul_1,
                                Command = new TeamMenu.AddCommand(team, Resources.menu_aul_1, ScriptLibrary.Properties.Resources.part3)
                            },
                            new  MenuItem()
                            {
                                Header = Resources.menu_aul_2,
                                Command = new TeamMenu.AddCommand(team, Resources.menu_aul_2, ScriptLibrary.Properties.Resources.part4)
                            },
                            new  MenuItem()
                            {
                                Header = Resources.menu_aul_3,
                                Command = new TeamMenu.AddCommand(team, Resources.menu_aul_3, ScriptLibrary.Properties.Resources.part5)
                            },
                            new  MenuItem()
                            {
                                Header = Resources.menu_aul_4,
                                Command = new TeamMenu.AddCommand(team, Resources.menu_aul_4, ScriptLibrary.Properties.Resources.part6)
                            }
                        }
                    },
                    new MenuItem()
                    {
                        Header = Resources.menuConnectionEnergizer,
                        ItemsSource = new List<MenuItem>()
                        {
                            new  MenuItem()
                            {
                                Header = Resources.menu_en_1,
                                Command = new TeamMenu.AddCommand(team, Resources.menu_en_1, ScriptLibrary.Properties.Resources.part1)
                            },
                            new  MenuItem()
                            {
                                Header = Resources.menu_en_2,
                                Command = new TeamMenu.AddCommand(team, Resources.menu_en_2, ScriptLibrary.Properties.Resources.part2)
                            }
                        }
                    },
                    new MenuItem()
                    {
                        Header = Resources.menu_tur_1,
                        Command = new TeamMenu.AddCommand(team, Resources.menu_tur_1, ScriptLibrary.Properties.Resources.part7)
                    }
                };
                // Opens the menu only after its items are set.
                menu.IsOpen = true;
            }
        }

        public static TeamMenu.MenuCommand Menu
        {
            get
            {
                return TeamMenu.MenuCommand.Instance;
            }
        }

        public class AddCommand : ICommand
        {
            /// <summary>
            /// The team whose script is edited, plus the title and XML fragment given at
            /// construction.
            /// </summary>
            Team team;
            String title,part;
            public AddCommand (Team team, string title, string part)
            {
                this.team = team;
                this.title = title;
                this.part = part;
            }

            public event EventHandler CanExecuteChanged;

            public bool CanExecute(object parameter)
            {
                return true;
            }

            /// <summary>
            /// Whichever menu group an item belongs to, its fragment goes into the AULs element.
            /// </summary>
            public void Execute(object parameter)
            {
                try
                {
                    // The value returned by SaveScript is used as the path for both Load and Save,
                    // so the edit is made to the saved file.
                    var file_xml = GALMEZO.ConfigurationSettings.SaveScript(team.script);
                    // The fragment is parsed before the file is loaded, so a malformed fragment
                    // fails before the file is changed.
                    XElement new_Event = XElement.Parse(part);
                    var xDoc = XDocument.Load(file_xml);
                    // The team element is the one whose Nameru or Nameen attribute equals
                    // team.Name, and only the first match's AULs element gets the fragment. A
                    // missing attribute or no match throws, and the catch shows the error.
                    xDoc.Elements("Script").Elements("Teams").Elements("Team").Where(c => c.Attribute("Nameru").Value == team.Name || c.Attribute("Nameen").Value == team.Name).Elements("AULs").FirstOrDefault().Add(new_Event);
                    xDoc.Save(file_xml);
                }
                catch (Exception e)
                {
                    e.ShowError();
                }
                // Runs even when the edit failed, so the script is reloaded from the file either
                // way.
                GALMEZO.ConfigurationSettings.ReloadScript(team.script);
            }
        }
    }
}
