/*
 * Shows one Windows toast notification at startup, then closes the window once the toast is
 * clicked, dismissed, fails too often or throws. The constructor reads a config flag. When the
 * flag is set, it localizes the two mode messages for the current culture, picks the toast body
 * from the first command-line argument, and hands it to ShowToast while the window stays hidden.
 * ShowToast builds the toast XML and subscribes three event handlers, which reach Close through
 * the Dispatcher. ToastFailed calls ShowToast again with the stored text until the retry counter
 * runs out.
 */
using Windows.Data.Xml.Dom;
using Windows.Foundation;
using Windows.UI.Notifications;
using StaticTools;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Diagnostics;
using ConfigLib;
using System.Threading;
using System.Collections.Generic;
using System.Globalization;
using TransformLib;

namespace TransformNotifier
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Fallback dictionary key, used when the current culture's LCID has no entry. It must stay
        /// a key of _languageStrings, or GetStrings returns an empty map.
        /// </summary>
        private const int _defaultId = 1024;
		
        /// <summary>
        /// Title used for every toast, including the resends from ToastFailed. Nothing in this
        /// class localizes it.
        /// </summary>
        private String _toastTitle = "BRIVERIA FlipLock";
        /// <summary>
        /// English defaults for the two mode messages. SetupStringLanguage overwrites them with the
        /// culture's A10 and A11 texts when it finds them, and the constructor maps the arguments
        /// notebook and tablet to them.
        /// </summary>
        private String _notebookText = "Open keyboard, touch pad functions.";
        private String _tabletText = "Close keyboard, touch pad functions.";

        /// <summary>
        /// Body of the toast the constructor shows, kept so ToastFailed can resend the same text.
        /// </summary>
        private String _toastText;

        /// <summary>
        /// Number of resends still allowed after a toast fails; ToastFailed counts it down.
        /// </summary>
        private int _counter = 3;

        /// <summary>
        /// Key 0 holds the key names, and every other key is a culture LCID whose list holds texts
        /// in the same order. GetStrings pairs them by position, so A01, A02, A10 and A11 take the
        /// first to fourth text. Every list has four entries, and a new language needs its texts in
        /// that order.
        /// </summary>
        private Dictionary<int, List<string>> _languageStrings = new Dictionary<int, List<string>>() {
            {0,new List<string>(){ "A01",
                "A02",
                "A10",
                "A11"}},
            {_defaultId,new List<string>(){ "With its G-sensor technology, BRIVERIA FlipLock detects the notebook mode automatically. When you switch the notebook to tablet mode, the physical keyboard and touch pad will be disabled for you to use the touchscreen conveniently . While on Notebook mode, the physical keyboard and touch pad are enabled again.",
                "Close the notification",
                "Enable the keyboard and restore the settings of touch pad",
                "Disable the keyboard and touch pad"}},
            {1033,new List<string>(){ "With its G-sensor technology, BRIVERIA FlipLock detects the notebook mode automatically. When you switch the notebook to tablet mode, the physical keyboard and touch pad will be disabled for you to use the touchscreen conveniently . While on Notebook mode, the physical keyboard and touch pad are enabled again.",
                "Close the notification",
                "Enable the keyboard and restore the settings of touch pad",
                "Disable the keyboard and touch pad"}},
            {3081,new List<string>(){ "With its G-sensor technology, BRIVERIA FlipLock detects the notebook mode automatically. When you switch the notebook to tablet mode, the physical keyboard and touch pad will be disabled for you to use the touchscreen conveniently . While on Notebook mode, the physical keyboard and touch pad are enabled again.",
                "Close the notification",
                "Enable the keyboard and restore the settings of touch pad",
                "Disable the keyboard and touch pad"}},
            {4105,new List<string>(){ "With its G-sensor technology, BRIVERIA FlipLock detects the notebook mode automatically. When you switch the notebook to tablet mode, the physical keyboard and touch pad will be disabled for you to use the touchscreen conveniently . While on Notebook mode, the physical keyboard and touch pad are enabled again.",
                "Close the notification",
                "Enable the keyboard and restore the settings of touch pad",
                "Disable the keyboard and touch pad"}},
            {1028,new List<string>(){ "BRIVERIA FlipLock 能透過感測器辨識筆電的翻轉狀態，當您將筆電翻轉至平板電腦模式時，將會鎖定實體鍵盤與觸控板，以方便您操作觸控式螢幕。反之，翻轉到筆電模式時，實體鍵盤與觸控板、將會重新啟動。",
                "關閉通知訊息",
                "啟用鍵盤與回復觸控板原先設定",
                "停用鍵盤、觸控板"}},
            {3076,new List<string>(){ "BRIVERIA FlipLock 能透過感測器辨識筆電的翻轉狀態，當您將筆電翻轉至平板電腦模式時，將會鎖定實體鍵盤與觸控板，以方便您操作觸控式螢幕。反之，翻轉到筆電模式時，實體鍵盤與觸控板、將會重新啟動。",
                "關閉通知訊息",
                "啟用鍵盤與回復觸控板原先設定",
                "停用鍵盤、觸控板"}},
            {5124,new List<string>(){ "BRIVERIA FlipLock 能透過感測器辨識筆電的翻轉狀態，當您將筆電翻轉至平板電腦模式時，將會鎖定實體鍵盤與觸控板，以方便您操作觸控式螢幕。反之，翻轉到筆電模式時，實體鍵盤與觸控板、將會重新啟動。",
                "關閉通知訊息",
                "啟用鍵盤與回復觸控板原先設定",
                "停用鍵盤、觸控板"}},
            {4, new List<string>(){ "BRIVERIA FlipLock 能通过感测器识别笔记本电脑的翻转状态，当您将笔记本电脑翻转至平板电脑模式时，将会锁定物理键盘与触摸板，以方便您操作触摸式屏幕。反之，翻转至笔记本电脑模式时，物理键盘与触摸板将会重新启动。",
                "关闭通知信息",
                "启用键盘并恢复触摸板原有设置",
                "停用键盘、触摸板"}},
            {2052, new List<string>() { "BRIVERIA FlipLock 能通过感测器识别笔记本电脑的翻转状态，当您将笔记本电脑翻转至平板电脑模式时，将会锁定物理键盘与触摸板，以方便您操作触摸式屏幕。反之，翻转至笔记本电脑模式时，物理键盘与触摸板将会重新启动。",
                "关闭通知信息",
                "启用键盘并恢复触摸板原有设置",
                "停用键盘、触摸板"}},
            {1031,new List<string>(){ "Mit seiner G-Sensor-Technologie erkennt  BRIVERIA FlipLock den Notebook-Modus automatisch. Wenn Sie vom Notebook-Modus zum Tablet-Modus wechseln, werden die physikalische Tastatur und das Touchpad deaktiviert, damit Sie den Touchscreen bequem benutzen können. Während des Notebook-Modus, sind die physikalische Tastatur und das Touchpad wieder freigegeben.",
                "Schließen Sie die Benachrichtigung",
                "Aktiviert die Tastatur und stellt die Einstellungen des Touchpads wieder her.",
                "Deaktiviert die Tastatur und das Touchpad."}},
            {1036,new List<string>(){ "Grâce à l'accéléromètre intégré, la fonctionnalité BRIVERIA FlipLock modifie automatiquement le mode en fonction de l'orientation de l'écran. Lorsque l'ordinateur bascule en mode tablette, le clavier physique et le pavé tactile sont verrouillés pour vous permettre de profiter pleinement des fonctionnalités tactiles. En mode ordinateur portable, vous pouvez utiliser le clavier physique et le pavé tactile de manière normale.",
                "Ne plus afficher ce message",
                "Activer le clavier et le pavé tactile",
                "Désactiver le clavier et le pavé tactile"}},
            {1040,new List<string>(){ "Grazie alla tecnologia G-sensor BRIVERIA FlipLock rileva automaticamente la modalità del vostro notebook. Quando passate alla modalità tablet la tastiera fisica e il touchpad verranno disabilitati per permettervi un utilizzo conveniente dello schermo touch. Nella modalità Notebook PC tastiera e touchpad saranno nuovamente disponibili.",
                "Nascondi la notifica",
                "Abilita la tastiera e ripristina le impostazioni del touchpad",
                "Disabilita tastiera e touchpad"}},
            {1041,new List<string>(){ "内蔵のセンサーがノートパソコンの使用モードを検出し、タブレットPCモードではハードウェアキーボードとタッチパッドが無効になり、快適なタッチ操作を実現します。ノートパソコンモードではハードウェアキーボードとタッチパッドが有効になります。",
                "トースト通知を閉じる",
                "キーボードを有効にし、タッチパッドの設定を元に戻します。",
                "キーボードとタッチパッドを無効にします。"}},
            {1042,new List<string>(){ "G-센서 기술로 BRIVERIA FlipLock은 노트북 모드를 자동으로 검색합니다. 노트북을 태블릿 PC 모드로 전환하면, 물리적인 키보드와 터치 패드가 비활성화되어 터치 스크린을 편리하게 사용할 수 있습니다. 노트북 모드에서는 물리적인 키보드와 터치 패드가 다시 활성화됩니다.",
                "알림 닫기",
                "키보드를 활성화하고 터치 패드 설정을 복원합니다.",
                "키보드와 터치 패드를 비활성화합니다."}},
            {1046,new List<string>(){ "Com tecnologia de sensor G, o BRIVERIA FlipLock deteta automaticamente o modo do computador portátil. Quando passar do modo de computador portátil para o modo de tablet, o teclado físico e o touchpad serão desativados para permitir uma utilização mais fácil do ecrã tátil. Quando estiver em modo de computador portátil, o teclado físico e o touchpad são ativados novamente.",
                "Fechar a notificação",
                "Ativar o teclado e restaurar as definições do touchpad",
                "Desativar o teclado e o touchpad"}},
            {2070,new List<string>(){ "Com tecnologia de sensor G, o BRIVERIA FlipLock deteta automaticamente o modo do computador portátil. Quando passar do modo de computador portátil para o modo de tablet, o teclado físico e o touchpad serão desativados para permitir uma utilização mais fácil do ecrã tátil. Quando estiver em modo de computador portátil, o teclado físico e o touchpad são ativados novamente.",
                "Fechar a notificação",
                "Ativar o teclado e restaurar as definições do touchpad",
                "Desativar o teclado e o touchpad"}},
            {1049,new List<string>(){ "С помощью гиродатчика BRIVERIA FlipLock автоматически автоматически определяет режим ноутбука. При переключении в режим планшета аппаратная клавиатура и тачпэд отключаются для удобного использования сенсорного экрана. В режиме ноутбука аппаратная клавиатура и тачпэд включаются снова.",
                "Закрыть уведомление",
                "Включить клавиатуру и восстановить настройки тачпэда",
                "Отключить клавиатуру и тачпэд"}},
            {1034,new List<string>(){ "Con esta tecnología de sensor G, BRIVERIA FlipLock detecta el modo de equipo portátil automáticamente. Cuando cambia el modo de equipo portátil a tableta, el teclado físico y el panel táctil se deshabilitan para que pueda utilizar la pantalla táctil convenientemente. En el modo de equipo portátil, el teclado físico y el panel táctil se vuelven a habilitar.",
                "Cerrar la notificación",
                "Habilitar el teclado y restaurar la configuración del panel táctil",
                "Deshabilitar el teclado y el panel táctil"}},
            {1025,new List<string>(){ "بفضل تقنية المستشعر G يكشف FlipLock من BRIVERIA وضع الحاسوب المحمول تلقائيًا. عندما تحول من وضع الحاسوب المحمول إلى وضع الحاسوب اللوحي الشخصي, يتم تعطيل لوحة المفاتيح المادية ومسودة المفاتيح الصغيرة التي تعمل باللمس؛ حتى تتمكن من استخدام شاشة اللمس بشكل مريح. وعند التحويل إلى وضع الحاسوب المحمول, يتم تمكين لوحة المادية ومسودة المفاتيح الصغيرة التي تعمل باللمس مرة أخرى. ",
                "أغلق الإخطار",
                "تمكين لوحة المفاتيح واستعادة إعدادات مسودة المفاتيح الصغيرة التي تعمل باللمس",
                "تعطيل لوحة المفاتيح ومسودة المفاتيح الصغيرة التي تعمل باللمس"}},
            { 8193,new List<string>() { "بفضل تقنية المستشعر G يكشف FlipLock من BRIVERIA وضع الحاسوب المحمول تلقائيًا. عندما تحول من وضع الحاسوب المحمول إلى وضع الحاسوب اللوحي الشخصي, يتم تعطيل لوحة المفاتيح المادية ومسودة المفاتيح الصغيرة التي تعمل باللمس؛ حتى تتمكن من استخدام شاشة اللمس بشكل مريح. وعند التحويل إلى وضع الحاسوب المحمول, يتم تمكين لوحة المادية ومسودة المفاتيح الصغيرة التي تعمل باللمس مرة أخرى. ",
                "أغلق الإخطار",
                "تمكين لوحة المفاتيح واستعادة إعدادات مسودة المفاتيح الصغيرة التي تعمل باللمس",
                "تعطيل لوحة المفاتيح ومسودة المفاتيح الصغيرة التي تعمل باللمس"}},
            { 3073,new List<string>() { "بفضل تقنية المستشعر G يكشف FlipLock من BRIVERIA وضع الحاسوب المحمول تلقائيًا. عندما تحول من وضع الحاسوب المحمول إلى وضع الحاسوب اللوحي الشخصي, يتم تعطيل لوحة المفاتيح المادية ومسودة المفاتيح الصغيرة التي تعمل باللمس؛ حتى تتمكن من استخدام شاشة اللمس بشكل مريح. وعند التحويل إلى وضع الحاسوب المحمول, يتم تمكين لوحة المادية ومسودة المفاتيح الصغيرة التي تعمل باللمس مرة أخرى. ",
                "أغلق الإخطار",
                "تمكين لوحة المفاتيح واستعادة إعدادات مسودة المفاتيح الصغيرة التي تعمل باللمس",
                "تعطيل لوحة المفاتيح ومسودة المفاتيح الصغيرة التي تعمل باللمس"}}
        };

        public MainWindow()
        {
            InitializeComponent();

            Tools.ShowLog("TransformNotifier start", System.Diagnostics.Process.GetCurrentProcess().SessionId.ToString(),false);
            // The config flag decides the whole run: when it is off, no toast is shown and the
            // window closes at once. Loading the config is not wrapped in a try here.
            if (SettingShowToast())
            {
                // Must run before the argument switch, so that _notebookText and _tabletText already
                // hold the localized text when the argument is mapped.
                SetupStringLanguage();
                Tools.ShowLog("TransformNotifier SettingShowToast:true", System.Diagnostics.Process.GetCurrentProcess().SessionId.ToString(),false);
                try
                {
                    // A failure while creating the shortcut is swallowed, so the toast is still
                    // attempted.
                    LibToastInstaller.TryCreateToastShortcut();
                }
                catch (Exception)
                {
                }
                // CheckArgs gives null when there is no argument and an empty string after an
                // error; both fall back to notebook below.
                string args = CheckArgs();
                if (string.IsNullOrEmpty(args))
                    args = "notebook";

                if (!string.IsNullOrEmpty(args)) {
                    // Only the two known words map to localized text. Any other argument is shown
                    // verbatim as the toast body, so running with Hello shows Hello.
                    switch (args)
                    {
                        case "notebook":
                            args = _notebookText;
                            break;
                        case "tablet":
                            args = _tabletText;
                            break;
                    }

                    // Stored before ShowToast, so a Failed event for this first toast already
                    // finds the text to resend.
                    _toastText = args;

                    ShowToast(_toastTitle, args);

                    // Hidden rather than closed, so the window stays open for the toast event
                    // handlers, which close it later.
                    this.Visibility = Visibility.Hidden;
                    return;
                }
            }
            else
            {
                Tools.ShowLog("SettingShowToast : false", System.Diagnostics.Process.GetCurrentProcess().SessionId.ToString(),false);
                // Closes straight from the constructor, so no window or toast ever appears in this
                // case.
                Close();
            }
        }

        /// <summary>
        /// Builds a key-to-text map for one language. It takes the LCID's list, or the _defaultId
        /// list when the LCID has no entry, and zips it by position with the key list under 0. For
        /// example, an LCID absent from the table yields the English texts under the four keys.
        /// </summary>
        public Dictionary<string, string> GetStrings(int languageId) {
            Dictionary<string, string> strings = new Dictionary<string, string>();
            try
            {
                List<string> list;
                if (!_languageStrings.TryGetValue(languageId, out list))
                    _languageStrings.TryGetValue(_defaultId, out list);

                List<string> keyList;
                _languageStrings.TryGetValue(0, out keyList);

                          
                // Each pair is added on its own, so a missing key position or a duplicate key
                // drops only that pair. If neither lookup found a list, list is null and the outer
                // catch returns the empty map.
                for (int i = 0; i < list.Count;i++){
                    try
                    {
                        strings.Add(keyList[i], list[i]);
                    }
                    catch (Exception) { }
                   
                }
               
            }
            catch (Exception) { }
            return strings;
        }

        /// <summary>
        /// Uses the LCID of the current thread's culture and reads only A10 and A11. A key missing
        /// from the map leaves the English default in place, and any exception also keeps the
        /// defaults.
        /// </summary>
        private void SetupStringLanguage() {
            try
            {
                CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentCulture;
                Dictionary<string, string> dictionary = GetStrings(ci.LCID);
                string result;
                if (dictionary.TryGetValue("A10", out result))
                    _notebookText = result;

                if (dictionary.TryGetValue("A11", out result))
                    _tabletText = result;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loads the config from its file on each call and returns its ShowToast flag.
        /// </summary>
        private bool SettingShowToast() {
            Config config = new Config();
            config.LoadFromFile();
            return config.ShowToast;
        }

        /// <summary>
        /// Returns the first real argument, since index 0 of GetCommandLineArgs is the program
        /// itself. It returns null when there is no such argument, and an empty string if reading
        /// the arguments threw, after logging and closing the window.
        /// </summary>
        private string CheckArgs() {
            string args = "";
            try
            {
                string[] argsEnv = Environment.GetCommandLineArgs();
                if (argsEnv.Length > 1)
                    args = argsEnv[1];
                else
                    args = null;
            }
            catch (Exception e)
            {
                Tools.ShowLog("CheckArgs get error: " + e.Message, System.Diagnostics.Process.GetCurrentProcess().SessionId.ToString(),false);
                Close();
            }
            return args;

        }

        /// <summary>
        /// Runs when the user clicks the toast: it starts the tutorial executable from the entry
        /// assembly's folder, then closes the window. The close goes through Dispatcher.Invoke
        /// because a WPF window may only be closed on the thread that owns it. If the start fails,
        /// the error is logged and the window still closes.
        /// </summary>
        private void ToastActivated(ToastNotification sender, object e)
        {
            try
            {
                Process.Start(Path.GetDirectoryName(
                    System.Reflection.Assembly.GetEntryAssembly().Location) + @"\TransformTutorial.exe");

                Dispatcher.Invoke(() =>
                {
                    Close();
                });
            }
            catch (Exception exception)
            {
                Dispatcher.Invoke(()=>
                {
                    Tools.ShowLog("ToastActivated get error: " + exception.Message, System.Diagnostics.Process.GetCurrentProcess().SessionId.ToString(),false);
                    Close();
                });


            }


        }

        /// <summary>
        /// Logs the dismissal reason, then logs again and closes. Each step is a separate
        /// synchronous Dispatcher.Invoke, so the reason is always logged before the close runs.
        /// </summary>
        private void ToastDismissed(ToastNotification sender, ToastDismissedEventArgs e)
        {
            try
            {
                Dispatcher.Invoke(()=>{
                    Tools.ShowLog("ToastDismissed : " + e.Reason.ToString(), System.Diagnostics.Process.GetCurrentProcess().SessionId.ToString(),false);
                });
                Dispatcher.Invoke(()=>{
                    Tools.ShowLog("ToastDismissed 1 ", System.Diagnostics.Process.GetCurrentProcess().SessionId.ToString(),false);
                    Close();
            }
            );
            }
            catch (Exception exception)
            {
                Dispatcher.Invoke(()=>
                {
                    Tools.ShowLog("ToastDismissed get error: " + exception.Message, System.Diagnostics.Process.GetCurrentProcess().SessionId.ToString(),false);
                    Close();
                });

            }

        }

        private void ToastFailed(ToastNotification sender, ToastFailedEventArgs e)
        {
            try
            {
                // Post-decrement compares the old value: starting from 3 it resends while reading
                // 3, 2 and 1, then closes when it reads 0. That gives three resends, or four
                // attempts counting the first toast. Each resend builds a new toast with its own
                // handlers, so a further failure lands here again.
                if (_counter-- > 0)
                    ShowToast(_toastTitle, _toastText);
                else
                    Dispatcher.Invoke(() =>
                    {
                        Close();
                    });

            }
            catch (Exception exception)
            {
                Dispatcher.Invoke(()=>
                {
                    Tools.ShowLog("ToastFailed get error: " + exception.Message, System.Diagnostics.Process.GetCurrentProcess().SessionId.ToString(),false);
                    Close();
                });


            }

        }

        /// <summary>
        /// Fills the ToastImageAndText02 template: its first text element takes the title, its
        /// second the body, and its first image points at a PNG beside the entry assembly, given as
        /// a file URI.
        /// </summary>
        public void ShowToast(string toastTitle, string toastText)
        {
            try
            {
                Tools.ShowLog("TransformNotifier ShowToast start", System.Diagnostics.Process.GetCurrentProcess().SessionId.ToString(),false);

                XmlDocument toastXml = ToastNotificationManager.GetTemplateContent(ToastTemplateType.ToastImageAndText02);

                var texts = toastXml.GetElementsByTagName("text");
                texts[0].AppendChild(toastXml.CreateTextNode(toastTitle));
                texts[1].AppendChild(toastXml.CreateTextNode(toastText));
                string imgPath = "file:///" + Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location) + @"\image_Plug in_1024x1024_1.png";
                var images = toastXml.GetElementsByTagName("image");
                images[0].Attributes.GetNamedItem("src").NodeValue = imgPath;

                // The handlers are attached before Show, so no event of this toast can be missed.
                var toast = new ToastNotification(toastXml);
                toast.Activated += ToastActivated;
                toast.Dismissed += ToastDismissed;
                toast.Failed += ToastFailed;
                // The notifier uses LibToastInstaller.APP_ID, from the same class whose shortcut
                // creation the constructor runs first.
                ToastNotificationManager.CreateToastNotifier(LibToastInstaller.APP_ID).Show(toast);

                Tools.ShowLog("TransformNotifier ShowToast end", System.Diagnostics.Process.GetCurrentProcess().SessionId.ToString(),false);
            }
            catch (Exception exception)
            {
                // Any error here, whether on the first show or on a resend, is logged and closes
                // the window. When ShowToast runs on the UI thread, as from the constructor,
                // Dispatcher.Invoke runs the delegate directly.
                Dispatcher.Invoke(()=>
                {
                    Tools.ShowLog("ShowToast get error: " + exception.Message, System.Diagnostics.Process.GetCurrentProcess().SessionId.ToString(),false);
                    Close();
                });

            }

        }
    }
}
