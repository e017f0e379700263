using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Xml;
using System.Threading.Tasks;
using BaseExtentionLibrary;
using BaseExtentionLibrary.Extentions;
using GALMEZO.Core.Scripts;

namespace GALMEZO.Core.Devices
{
    /// <summary>
    /// Предоставляет методы расширения для правил с пользовательскими событиями.
    /// </summary>
    public static class RulesExtension
    {
        /// <summary>
        /// Version stamp written on the Rules element.
        /// </summary>
        private readonly static double SERIALIZATION_VERSION = 1d;
        
        /// <summary>
        /// Возвращает задачу выполнения всех пользовательских событий по заданному условию.
        /// </summary>
        /// <typeparam name="E">Тип выполняемых событий.</typeparam>
        /// <param name="inputs">Входящие в событие данные.</param>
        /// <returns>Возвращает задачу выполнения всех события по заданному условию.</returns>
        public static async Task executeEvents<E>(this IRules rules, Dictionary<string, dynamic> inputs = null) where E : CustomEventExecutor
        {
            // All matching events are started before any is awaited, so they run concurrently and
            // may finish in any order. If one fails, the exception is rethrown only after all
            // tasks have ended.
            try
            {
                var tasks = new List<Task>();
                // Only events whose runtime type is E or derives from E are run. With no matches,
                // the task completes at once.
                var evnts = rules.events.Where(e => e is E).Select(e => e as E);

                foreach (var e in evnts)
                {
                    // inputs may be null and is passed on unchanged; the same dictionary is shared
                    // by every event.
                    tasks.Add(e.executeAsync(inputs));
                }

                await Task.WhenAll(tasks);
            }
            catch { typeof(RulesExtension).LogMethod(); throw; }
        }

        /// <summary>
        /// Сохраняет пользовательские события в определенный XML-узел.
        /// </summary>
        /// <param name="element">XML-узел хранения.</param>
        public static void WriteRules(this IRules rules, XmlElement element)
        {
            try
            {
                // Written once on the container element, not on each Event child.
                element.SetAttribute(nameof(SERIALIZATION_VERSION), SERIALIZATION_VERSION.ToString());

                foreach (var e in rules.events)
                {
                    var child = element.OwnerDocument.CreateElement("Event");
                    element.AppendChild(child);
                    
                    var execType = e.GetType();
                    // The attribute name is "AssemblyQualifiedName", the same name ReadRules looks
                    // up through Type. Renaming, moving or re-versioning an executor class stops
                    // saved files from loading it.
                    child.SetAttribute(nameof(execType.AssemblyQualifiedName), execType.AssemblyQualifiedName);

                    // The executor writes its own settings into its Event element, after the type
                    // attribute is set.
                    e.Write(child);
                }
            }
            catch { typeof(RulesExtension).LogMethod(); throw; }
        }

        /// <summary>
        /// Извлекает и коллекционирует пользовательские события из определенного XML-узла.
        /// </summary>
        /// <param name="element">XML-узел для извлечения.</param>
        public static void ReadRules(this IRules rules, XmlElement element, Script game)
        {
            try
            {
                // Parsing only checks that the version attribute is present and numeric; its value
                // does not change how children are read.
                double.Parse(element.GetAttribute(nameof(SERIALIZATION_VERSION)));

                List<CustomEventExecutor> events = new List<CustomEventExecutor>();

                // Every child element is read as an event, whatever its tag name.
                foreach (XmlElement child in element)
                {
                    var execType = Type.GetType(child.GetAttribute(nameof(Type.AssemblyQualifiedName)));
                    // Every stored executor type must have a constructor taking (Script, IRules).
                    // An unknown type or a missing constructor causes an exception here.
                    var constructor = execType.GetConstructor(new Type[] { typeof(Script), typeof(IRules) });
                    var exec = (CustomEventExecutor)constructor.Invoke(new object[] { game, rules });

                    // Events keep their order in the file, and each is added before reading its
                    // own settings.
                    events.Add(exec);

                    exec.Read(child);
                }

                // All events are added in one call, so EventsChangedEvent fires once for the whole
                // set. If any child fails, nothing is added.
                rules.addEvents(events.ToArray());
            }
            catch { typeof(RulesExtension).LogMethod(); throw; }
        }
    }

    /// <summary>
    /// Представляет переопределяемое устройство разгружаемых зон.
    /// </summary>
    public class AulInGameRules : IRules, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Возникает в моменты добавления или удалении пользовательского события.
        /// </summary>
        public event EventsChangedEventHandler EventsChangedEvent;
        
        
        /// <summary>
        /// Предоставляет коллекцию пользовательских событий.
        /// </summary>
        public ImmutableArray<CustomEventExecutor> events
        {
            get
            {
                return _events;
            }
            // The array is immutable: changes replace the whole value, so readers never see a
            // half-changed collection.
            protected set
            {
                _events = value;
                this.NotifyPropertyChanged(PropertyChanged, "events");
            }
        }

        private ImmutableArray<CustomEventExecutor> _events = ImmutableArray<CustomEventExecutor>.Empty;
        
        
        /// <summary>
        /// Предоставляет коллекцию динамики.
        /// </summary>
        public ImmutableArray<Parameter> Dynamics { get { return _dynamics; } set { _dynamics = value; this.NotifyPropertyChanged(PropertyChanged, "Dynamics"); } }

        private ImmutableArray<Parameter> _dynamics = ImmutableArray<Parameter>.Empty;
        
        
        /// <summary>
        /// Добавляет в коллекцию переопределяемого устройства разгружаемых зон динамики.
        /// </summary>
        /// <param name="range">Параметры для добавления.</param>
        public void addDynamics(params Parameter[] range)
        {
            try
            {
                Dynamics = Dynamics.AddRange(range);
            }
            catch { this.LogMethod(); throw; }
        }
        
        /// <summary>
        /// Добавляет в коллекцию пользовательские события.
        /// </summary>
        /// <param name="range">указатели пользовательских событий для добавления.</param>
        public void addEvents(params CustomEventExecutor[] range)
        {
            try
            {
                // PropertyChanged for events fires before EventsChangedEvent. The flag true marks
                // an addition, and false in removeEvents marks a removal.
                events = events.AddRange(range);
                
                EventsChangedEvent?.Invoke(this, range, true);
            }
            catch { this.LogMethod(); throw; }
        }

        /// <summary>
        /// Удаляет из коллекции пользовательские события.
        /// </summary>
        /// <param name="range">указатели пользовательских событий для удаления.</param>
        public void removeEvents(params CustomEventExecutor[] range)
        {
            try
            {
                // Items not in the collection are skipped, and the notification still reports the
                // whole range passed in.
                events = events.RemoveRange(range);

                EventsChangedEvent?.Invoke(this, range, false);
            }
            catch { this.LogMethod(); throw; }
        }

        /// <summary>
        /// Действие будет выполнено, когда начнется отсчет.
        /// </summary>
        /// <param name="aulInGame">AULInGame-объект для событий.</param>
        public async void onCountdownStarted(AULInGame aulInGame)
        {
            try
            {
                await this.executeEvents<AULInGameCountdownStartedEventExecutor>(
                    new Dictionary<string, dynamic>
                    {
                        { nameof(AULInGame), aulInGame }
                    });
            }
            catch { this.LogMethod(); throw; }
        }

        /// <summary>
        /// Действие будет выполнено, когда отсчет закончен.
        /// </summary>
        /// <param name="aulInGame">AULInGame-объект для событий.</param>
        public async void onCountdownFinished(AULInGame aulInGame)
        {
            try
            {
                await this.executeEvents<AULInGameCountdownFinishedEventExecutor>(
                    new Dictionary<string, dynamic>
                    {
                        { nameof(AULInGame), aulInGame }
                    });
            }
            catch { this.LogMethod(); throw; }
        }

        /// <summary>
        /// Действие будет выполнено, когда игра начнется.
        /// </summary>
        /// <param name="aulInGame">AULInGame-объект для событий.</param>
        public async void onGameStarted(AULInGame aulInGame)
        {
            try
            {
                await this.executeEvents<AULInGameStartedEventExecutor>(
                        new Dictionary<string, dynamic>
                        {
                            { nameof(AULInGame), aulInGame }
                        });
            }
            catch { this.LogMethod(); throw; }
        }

        /// <summary>
        /// Действие будет выполнено, когда игра закончится.
        /// </summary>
        /// <param name="aulInGame">AULInGame-объект для событий.</param>
        public async void onGameFinished(AULInGame aulInGame)
        {
            try
            {
                await this.executeEvents<AULInGameFinishedEventExecutor>(
                        new Dictionary<string, dynamic>
                        {
                            { nameof(AULInGame), aulInGame }
                        });
            }
            catch { this.LogMethod(); throw; }
        }

        /// <summary>
        /// Действие будет выполнено, когда начнется раунд.
        /// </summary>
        /// <param name="aulInGame">AULInGame-объект для событий.</param>
        public async void onRoundStarted(AULInGame aulInGame)
        {
            try
            {
                await this.executeEvents<AULInGameRoundStartedEventExecutor>(
                        new Dictionary<string, dynamic>
                        {
                            { nameof(AULInGame), aulInGame }
                        });
            }
            catch { this.LogMethod(); throw; }
        }

        /// <summary>
        /// Действие будет выполнено, когда раунд закончется.
        /// </summary>
        /// <param name="aulInGame">AULInGame-объект для событий.</param>
        public async void onRoundFinished(AULInGame aulInGame)
        {
            try
            {
                await this.executeEvents<AULInGameRoundFinishedEventExecutor>(
                        new Dictionary<string, dynamic>
                        {
                            { nameof(AULInGame), aulInGame }
                        });
            }
            catch { this.LogMethod(); throw; }
        }

        /// <summary>
        /// Действие будет выполнено, когда устройство получит урон от вражеского устройства.
        /// </summary>
        /// <param name="aulInGame">AULInGame-объект для событий.</param>
        /// <param name="player">Игрок, нанесший урон.</param>
        public async void onDamagedByEnemy(AULInGame aulInGame, GameSet player)
        {
            try
            {
                await this.executeEvents<AULInGameDamagedByEnemyEventExecutor>(
                        new Dictionary<string, dynamic>
                        {
                            { nameof(AULInGame), aulInGame },
                            { nameof(GameSet), player }
                        });
            }
            catch { this.LogMethod(); throw; }
        }

        /// <summary>
        /// Действие будет выполнено, когда устройство получит урон от устройства того же цвета.
        /// </summary>
        /// <param name="aulInGame">AULInGame-объект для событий.</param>
        /// <param name="player">Игрок, нанесший урон.</param>
        public async void onDamagedByTeamMate(AULInGame aulInGame, GameSet player)
        {
            try
            {
                await this.executeEvents<AULInGameDamagedByTeamMateEventExecutor>(
                        new Dictionary<string, dynamic>
                        {
                            { nameof(AULInGame), aulInGame },
                            { nameof(GameSet), player }
                        });
            }
            catch { this.LogMethod(); throw; }
        }
        
        /// <summary>
        /// Действие будет выполнено, когда устройство получит урон.
        /// </summary>
        /// <param name="aulInGame">AULInGame-объект для событий.</param>
        public async void onGetDamage(AULInGame aulInGame, GameSet player)
        {
            try
            {
                await this.executeEvents<AULInGameGetDamageExecutor>(
                        new Dictionary<string, dynamic>
                        {
                            { nameof(AULInGame), aulInGame },
                            { nameof(GameSet), player }
                        });
            }
            catch { this.LogMethod(); throw; }
        }

        /// <summary>
        /// Действие будет выполнено, когда устройство получит урон, в результате которого оно выйдет из строя.
        /// </summary>
        /// <param name="aulInGame">AULInGame-объект для событий.</param>
        public async void onDestroyed(AULInGame aulInGame, GameSet player)
        {
            try
            {
                // player may be null when the shooter is unknown. The game is told of the
                // destruction in either case, before the destroy events run.
                player?.onPlayerCapturedGameBase();
                aulInGame.Game.onPlayerDestroyAul(player, aulInGame);

                await this.executeEvents<AULInGameDestroyedExecutor>(
                        new Dictionary<string, dynamic>
                        {
                            { nameof(AULInGame), aulInGame },
                            { nameof(GameSet), player }
                        });
            }
            catch { this.LogMethod(); throw; }
        }
        
        /// <summary>
        /// Действие будет выполнено, когда состояние канала ввода изменится.
        /// </summary>
        /// <param name="aulInGame">AULInGame-объект для событий.</param>
        /// <param name="chanel">Измененный входящий канал.</param>
        /// <param name="state">Новое состояние для любого входящего канала.</param>
        public async void onInputChanelStateChanged(AULInGame aulInGame, AUL.Inputs chanel, AUL.InputState state)
        {
            try
            {
                await this.executeEvents<AULInGameInputStateChangedEventExecutor>(
                        new Dictionary<string, dynamic>
                        {
                            { nameof(AULInGame), aulInGame },
                            { nameof(chanel), chanel },
                            { nameof(state), state },
                        });
            }
            catch { this.LogMethod(); throw; }
        }
        
        /// <summary>
        /// Действие будет выполнено, когда устройство нанесет урон в устройство врага.
        /// </summary>
        /// <param name="aulInGame">AULInGame-объект для событий.</param>
        public async void onSuccessHitToEnemy(AULInGame aulInGame, GameSet player)
        {
            try
            {
                await this.executeEvents<AULInGameSuccessHitToEnemyEventExecutor>(
                        new Dictionary<string, dynamic>
                        {
                            { nameof(AULInGame), aulInGame },
                            { nameof(GameSet), player }
                        });
            }
            catch { this.LogMethod(); throw; }
        }
        
        /// <summary>
        /// Действие будет выполнено, когда устройство нанесет урон его члену команды.
        /// </summary>
        /// <param name="aulInGame">AULInGame-объект для событий.</param>
        public async void onSuccessHitToTeamMate(AULInGame aulInGame, GameSet player)
        {
            try
            {
                await this.executeEvents<AULInGameSuccessHitToTeamMateEventExecutor>(
                        new Dictionary<string, dynamic>
                        {
                            { nameof(AULInGame), aulInGame },
                            { nameof(GameSet), player }
                        });
            }
            catch { this.LogMethod(); throw; }
        }
        
        /// <summary>
        /// Действие будет выполнено, когда устройство делает выстрел.
        /// </summary>
        /// <param name="aulInGame">AULInGame-объект для событий.</param>
        public async void onMadeShot(AULInGame aulInGame)
        {
            try
            {
                await this.executeEvents<AULInGameMadeShotEventExecutor>(
                        new Dictionary<string, dynamic>
                        {
                            { nameof(AULInGame), aulInGame }
                        });
            }
            catch { this.LogMethod(); throw; }
        }

        /// <summary>
        /// The executors get the device and the counter.
        /// </summary>
        public async void onCounterValueChanged(AULInGame aulInGame, Counter counter, int oldValue)
        {
            try
            {
                await this.executeEvents<AULInGameCounterValueChangedEventExecutor>(
                        new Dictionary<string, dynamic>
                        {
                            { nameof(AULInGame), aulInGame },
                            { nameof(counter), counter }
                        });
            }
            catch { this.LogMethod(); throw; }
        }
    }
}
