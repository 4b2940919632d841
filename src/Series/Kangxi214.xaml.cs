namespace SolriLix.Series
{
    using System.Diagnostics;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    using SolriLix.Contracts;

    /// <summary>
    /// Affiche les 214 radicaux selon la classification « Kangxi ».
    /// </summary>
    public partial class Kangxi214 : SeriesBase, IUpdate
    {
        /// <summary>
        /// Récupère l'instance de l'application.
        /// </summary>
        private static App App = Application.Current as App;

        /// <summary>
        /// Liste des 214 radicaux (sous forme de caractères chinois) de la classification « Kangxi ».
        /// </summary>
        public static char[] KangxiKeys = new char[] {
            '一',
            '丨',
            '丶',
            '丿',
            '乙',
            '亅',
            '二',
            '亠',
            '人',
            '儿',
            '入',
            '八',
            '冂',
            '冖',
            '冫',
            '几',
            '凵',
            '刀',
            '力',
            '勹',
            '匕',
            '匚',
            '匸',
            '十',
            '卜',
            '卩',
            '厂',
            '厶',
            '又',
            '口',
            '囗',
            '土',
            '士',
            '夂',
            '夊',
            '夕',
            '大',
            '女',
            '子',
            '宀',
            '寸',
            '小',
            '尢',
            '尸',
            '屮',
            '山',
            '巛',
            '工',
            '己',
            '巾',
            '干',
            '幺',
            '广',
            '廴',
            '廾',
            '弋',
            '弓',
            '彐',
            '彡',
            '彳',
            '心',
            '戈',
            '戶',
            '手',
            '支',
            '攴',
            '文',
            '斗',
            '斤',
            '方',
            '无',
            '日',
            '曰',
            '月',
            '木',
            '欠',
            '止',
            '歹',
            '殳',
            '毋',
            '比',
            '毛',
            '氏',
            '气',
            '水',
            '火',
            '爪',
            '父',
            '爻',
            '爿',
            '片',
            '牙',
            '牛',
            '犬',
            '玄',
            '玉',
            '瓜',
            '瓦',
            '甘',
            '生',
            '用',
            '田',
            '疋',
            '疒',
            '癶',
            '白',
            '皮',
            '皿',
            '目',
            '矛',
            '矢',
            '石',
            '示',
            '禸',
            '禾',
            '穴',
            '立',
            '竹',
            '米',
            '糸',
            '缶',
            '网',
            '羊',
            '羽',
            '老',
            '而',
            '耒',
            '耳',
            '肀',
            '肉',
            '臣',
            '自',
            '至',
            '臼',
            '舌',
            '舛',
            '舟',
            '艮',
            '色',
            '艸',
            '虍',
            '虫',
            '血',
            '行',
            '衣',
            '襾',
            '見',
            '角',
            '言',
            '谷',
            '豆',
            '豕',
            '豸',
            '貝',
            '赤',
            '走',
            '足',
            '身',
            '車',
            '辛',
            '辰',
            '辵',
            '邑',
            '酉',
            '釆',
            '里',
            '金',
            '長',
            '門',
            '阜',
            '隶',
            '隹',
            '雨',
            '靑',
            '非',
            '面',
            '革',
            '韋',
            '韭',
            '音',
            '頁',
            '風',
            '飛',
            '食',
            '首',
            '香',
            '馬',
            '骨',
            '高',
            '髟',
            '鬥',
            '鬯',
            '鬲',
            '鬼',
            '魚',
            '鳥',
            '鹵',
            '鹿',
            '麥',
            '麻',
            '黄',
            '黍',
            '黑',
            '黹',
            '黽',
            '鼎',
            '鼓',
            '鼠',
            '鼻',
            '齊',
            '齒',
            '龍',
            '龜',
            '龠'};

        /// <summary>
        /// Liste des significations des 214 radicaux dans la classification « Kangxi » (en français).
        /// </summary>
        public static string[] KangxiMeaningsFr = new string[] {
            "un",
            "trait vertical",
            "point",
            "trait oblique",
            "caractère cyclique",
            "crochet",
            "deux",
            "élément graphique",
            "l&apos;homme",
            "l&apos;homme",
            "pénétrer",
            "huit",
            "confins, limites",
            "couvrir",
            "gel, glace",
            "table basse",
            "récipient",
            "couteau",
            "force, puissance",
            "envelopper",
            "cuiller",
            "coffre",
            "cache",
            "dix",
            "prédire",
            "mandat",
            "abri rupestre",
            "personnel",
            "main droite, encore",
            "la bouche",
            "une enceinte",
            "la terre",
            "lettré",
            "arriver par derrière",
            "marcher lentement",
            "soir",
            "grand",
            "femme",
            "enfant",
            "toît",
            "pouce (unité de mesure)",
            "petit",
            "boîteux",
            "cadavre",
            "pousse",
            "montagne",
            "cours d&apos;eau",
            "ouvrage",
            "caractère cyclique, soi-même",
            "linge",
            "léser",
            "menu",
            "auvent",
            "marche allongée",
            "les deux mains",
            "sorte de harpon",
            "l&apos;arc",
            "groin (tête de suidés)",
            "décoration, poils",
            "marcher à petits pas",
            "cœur",
            "hallebarde",
            "porte simple",
            "main",
            "branche, rameau",
            "frapper légèrement",
            "lignes, écriture",
            "boisseau",
            "hache à bois",
            "quadrilatère, direction",
            "il n&apos;y a pas",
            "le soleil",
            "dire",
            "la lune",
            "le bois",
            "bailler, manquer de",
            "pied, arrêter",
            "mauvais",
            "bâton, frapper",
            "ne pas...",
            "comparable",
            "pilosité, pelage",
            "famille",
            "vapeur",
            "l&apos;eau",
            "le feu",
            "ongle",
            "père",
            "se croiser",
            "planche, lit",
            "planche",
            "dent",
            "bovidés",
            "chien",
            "sombre, caché",
            "jade",
            "cucurbitacées (courge, melon, pastèques...)",
            "terre cuite, tuile",
            "doux, savoureux",
            "donner naissance, croître",
            "utiliser",
            "champ",
            "pied et jambe",
            "maladie",
            "pieds écartés",
            "blanc",
            "la peau",
            "vaisselle",
            "œil",
            "lance à fer courbe",
            "flèche",
            "pierre",
            "manifestation céleste",
            "trace d&apos;animal",
            "céréale",
            "trou, grotte",
            "debout",
            "bambou",
            "grain décortiqué",
            "fil de soie",
            "vase",
            "filet",
            "ovidés (mouton...)",
            "plumes",
            "vieux",
            "particule syntaxique",
            "houe, soc",
            "oreille",
            "pinceau, style",
            "chair",
            "ministre, sujet",
            "soi-même, à partir de",
            "arriver",
            "mortier",
            "langue",
            "opposé",
            "bateau",
            "résister",
            "mine, air",
            "herbes",
            "tête de tigre",
            "insectes",
            "sang",
            "marcher",
            "vêtement",
            "couvercle",
            "voir",
            "corne",
            "parole",
            "vallée",
            "pois, haricot",
            "porc",
            "carnassier",
            "cauris",
            "rouge",
            "marcher vite",
            "pied",
            "corps",
            "char",
            "âcre",
            "caractère cyclique",
            "marche",
            "principauté",
            "caractère cyclique",
            "discerner",
            "hameau",
            "métal",
            "long",
            "porte double",
            "plateau, tertre",
            "attraper",
            "oiseau à queue courte",
            "pluie",
            "bleu-vert",
            "ne pas",
            "face (visage)",
            "changement",
            "cuir souple",
            "ciboule chinoise",
            "son, musique",
            "page, tête",
            "vent",
            "voler",
            "manger",
            "tête",
            "parfum",
            "cheval",
            "os",
            "élevé",
            "longs cheveux",
            "lutter",
            "liqueur de millet",
            "marmite tripode",
            "revenant",
            "poisson",
            "oiseau à longue queue",
            "salin",
            "cerf, cervidés",
            "blé, orge",
            "chanvre",
            "jaune",
            "millet glutineux",
            "noir",
            "broder",
            "batracien (grenouille, ...)",
            "chaudron tripode",
            "battre du tambour",
            "rongeur, rat",
            "nez",
            "égal",
            "dent",
            "dragon",
            "tortue",
            "flûte"};

        /// <summary>
        /// Liste des significations des 214 radicaux dans la classification « Kangxi » (en anglais).
        /// </summary>
        public static string[] KangxiMeaningsEn = new string[] {
            "one",
            "line",
            "dot",
            "slash",
            "second",
            "hook",
            "two",
            "lid",
            "man",
            "son, legs",
            "enter",
            "eight",
            "down box",
            "cover",
            "ice",
            "table",
            "open box",
            "knife",
            "power",
            "wrap",
            "spoon",
            "right open box",
            "hiding enclosure",
            "ten",
            "divinitation",
            "seal",
            "cliff",
            "private",
            "again",
            "mouth",
            "enclosure",
            "earth",
            "scholar",
            "go",
            "go slowly",
            "eveni",
            "big",
            "woman",
            "chil",
            "roof",
            "inch",
            "small",
            "lame",
            "corpse",
            "sprout",
            "mountain",
            "river",
            "work",
            "oneself",
            "turban",
            "dry",
            "short thread",
            "dotted cliff",
            "long stride",
            "two hands",
            "shoot",
            "bow",
            "snout",
            "bristle",
            "step",
            "heart",
            "halberd",
            "door",
            "hand",
            "branch",
            "rap",
            "script",
            "dipper",
            "axe",
            "square",
            "not",
            "sun",
            "say",
            "moon",
            "tree",
            "lack",
            "stop",
            "death",
            "weapon",
            "do not",
            "compare",
            "fur",
            "clan",
            "steam",
            "water",
            "fire",
            "claw",
            "father",
            "double x",
            "half tree trunk",
            "slice",
            "fang",
            "cow",
            "dog",
            "profound",
            "jade",
            "melon",
            "tile",
            "sweet",
            "life",
            "use",
            "field",
            "bolt of cloth",
            "sickness",
            "dotted tent",
            "white",
            "skin",
            "dish",
            "eye",
            "spear",
            "arrow",
            "stone",
            "spirit",
            "track",
            "grain",
            "cave",
            "stand",
            "bamboo",
            "rice",
            "silk",
            "jar",
            "net",
            "sheep",
            "feather",
            "old",
            "and",
            "plow",
            "ear",
            "brush",
            "meat",
            "minister",
            "self",
            "arrive",
            "mortar",
            "tongue",
            "oppose",
            "boat",
            "stopping",
            "color",
            "grass",
            "tiger",
            "insect",
            "blood",
            "walk enclosure",
            "clothes",
            "west",
            "see",
            "horn",
            "speech",
            "valley",
            "bean",
            "pig",
            "badger",
            "shell",
            "red",
            "run",
            "foot",
            "body",
            "cart",
            "bitter",
            "morning",
            "walk",
            "city",
            "wine",
            "distinguish",
            "village",
            "gold",
            "long",
            "gate",
            "mound",
            "slave",
            "short-tailed bird ",
            "rain",
            "blue",
            "wrong",
            "face",
            "leather",
            "tanned leather",
            "leek",
            "sound",
            "leaf",
            "wind",
            "fly",
            "eat",
            "head",
            "fragrant",
            "horse",
            "bone",
            "tall",
            "hair",
            "fight",
            "sacrificial wine",
            "cauldron",
            "ghost",
            "fish",
            "bird",
            "salt",
            "deer",
            "wheat",
            "hemp",
            "yellow",
            "millet",
            "black",
            "embroidery",
            "frog",
            "tripod",
            "drum",
            "rat",
            "nose",
            "even",
            "tooth",
            "dragon",
            "turtle",
            "flute"};

        /// <summary>
        /// Stocke le contexte de recherche.
        /// </summary>
        private WiegerSeriesContext m_context = new WiegerSeriesContext();

        /// <summary>
        /// Initialise une instance de la classe <see cref="Kangxi214"/>.
        /// </summary>
        public Kangxi214()
        {
            // The query is fixed here so the first UpdateAsync sees it as unchanged and only
            // refreshes language and font size instead of rebuilding the grid.
            this.InitializeComponent();
            this.Query = "type=kangxi214";
        }

        /// <summary>
        /// Evénement déclenché au chargement de l'interface.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // This directory is computed but not used by the grid, which is built entirely from
            // the static tables below.
            string directory = App.GetDirData() + @"\shared";

            // Both the French and English grids are emitted into the page at once; the page script
            // setLang then shows one and hides the other, so switching language needs no rebuild.
            StringBuilder sb = new StringBuilder();
            sb.Append(this.GetHtml("fr"));
            sb.Append(this.GetHtml("en"));
            string sSeries = sb.ToString();

            // The template is read from the working directory, so the view only loads when the
            // process starts in the application folder that holds Shared/Html.
            string template = System.IO.File.ReadAllText(System.Environment.CurrentDirectory + "/Shared/Html/kangxi214.html");

            // The base directory is injected so relative links in the template, such as style
            // sheets and images, resolve against the local Html folder when the page comes from a
            // string.
            string dirHtml = System.Environment.CurrentDirectory + @"\Shared\Html\";
            template = template.Replace("%BASEDIR%", dirHtml);
            // The series markup is substituted after the base directory, so any "%BASEDIR%" text
            // inside the generated grid is left untouched.
            template = template.Replace("%SERIES%", sSeries);
            // NavigateToString loads a page with no address; LoadCompleted then pushes language
            // and font size into it.
            this.WebBrowser.NavigateToString(template);
        }

        /// <summary>
        /// Renvoie la chaîne de caractères au format HTML représentant la liste des 214 radicaux dans la classification « Kangxi ».
        /// </summary>
        /// <param name="langWieger">Langue à utiliser dans la liste ('fr' ou 'en').</param>
        /// <returns>La chaîne de caractères au format HTML.</returns>
        private string GetHtml(string langWieger)
        {
            // The three tables are read with index i - 1, so each must hold exactly 214 entries in
            // the same radical order, or a title or glyph will shift or the loop will throw.
            StringBuilder sb = new StringBuilder();
            // The outer div carries the language code as its class, which is the hook the page
            // script uses to show only the chosen language.
            sb.Append("<div class='" + langWieger + "'>");
            sb.Append("<div style='white-space:nowrap;'>");
            // Radical numbers run 1 to 214 and are used both as the displayed number and as the
            // num parameter of the series link.
            for (int i = 1; i <= 214; i++)
            {
                // Meanings are placed inside a single-quoted title attribute, which is why
                // apostrophes in the French table are already written as the &apos; entity.
                sb.Append(
                    "<a href='" +
                    "app://show_series?" +
                    "type=kangxi_series&num=" + i.ToString() + "'" +
                    " title='" + (langWieger == "fr" ? KangxiMeaningsFr[i - 1] : KangxiMeaningsEn[i - 1]) + "'>" +
                        "<div style='display:inline-block; width:3.5em; height:3.5em; border:lightgray solid 1px; margin:-1px -1px 0 0;'>" +
                            "<div style='font-family:simsun; font-size:2em; color:forestgreen; text-align:center; margin-top:.2em;'>" +
                                KangxiKeys[i - 1] +
                            "</div>" +
                            "<div style='font-size:.66em; color:salmon; text-align:center;'>" + i.ToString() + "</div>" +
                        "</div>" +
                    "</a>");

                // A row is closed every 10 radicals, so the grid has 21 full rows and a last row
                // of 4 (214 = 21 × 10 + 4); nowrap keeps each row on one line.
                if (i % 10 == 0)
                {
                    sb.Append("</div>");
                    sb.Append("<div style='white-space:nowrap;'>");
                }
            }

            // These close the last open row and the language block; a new row is also opened after
            // cell 210, so rows stay balanced.
            sb.Append("</div>");
            sb.Append("</div>");

            return sb.ToString();
        }

        /// <summary>
        /// Actualise l'affichage du radical traité.
        /// </summary>
        public async Task UpdateAsync()
        {
            // Hidden views skip refreshing; since the context is not updated either, the next call
            // once visible still compares against the last shown query.
            if (!this.IsVisible)
            {
                return;
            }

            // The check must run before Update, which overwrites the stored query and would make
            // the comparison always true.
            bool isStillDataValid = this.m_context.IsValidData(this.Query);
            this.m_context.Update(this.Query);

            this.SetFontSize();
            // The grid never changes with the query, so only language needs reapplying when the
            // query is unchanged; otherwise the page keeps its current state.
            if (isStillDataValid)
            {
                this.SetLang();
            }
        }

        /// <summary>
        /// Evénement déclenché lorsque le contenu HTML a fini d'être chargé.
        /// </summary>
        private void WebBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // Script calls are only possible once the page has loaded, so both settings are
            // applied here after each navigation.
            this.SetLang();
            this.SetFontSize();
        }

        /// <summary>
        /// Evénement déclenché lorsque le contenu HTML est modifié.
        /// </summary>
        private async void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs args)
        {
            // Navigating also fires for the initial NavigateToString load, where Uri is null; that
            // load must be allowed through.
            if (args.Uri == null)
            {
                return;
            }

            // Any link outside the app scheme is opened with the shell's default handler and the
            // embedded browser stays on the grid.
            if (args.Uri.Scheme != "app")
            {
                Process.Start(new ProcessStartInfo(args.Uri.AbsoluteUri) { UseShellExecute = true });
                args.Cancel = true;
                return;
            }

            // App links are always cancelled so the embedded page is never replaced; the host and
            // query only select an action.
            args.Cancel = true;

            string host = args.Uri.Host;
            string query = args.Uri.Query;
            if (query != null && query.Length > 0)
            {
                // Uri.Query starts with '?', which is removed before the query string is passed
                // on.
                query = query.Substring(1);
            }
            query = System.Uri.UnescapeDataString(query);

            if (host == "show_series")
            {
                await App.ShowViewSeriesAsync(query, true);
            }
        }

        /// <summary>
        /// Met à jour la langue dans la recherche HTML.
        /// </summary>
        private void SetLang()
        {
            // InvokeScript throws when the page or the script function is not available, for
            // example before loading completes; such failures are ignored and the call is retried
            // at LoadCompleted.
            string lang = Properties.Settings.Default.LangWieger;
            try
            {
                this.WebBrowser.InvokeScript("setLang", new object[] { lang });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Affecte la taille de police utilisée dans la recherche HTML.
        /// </summary>
        private void SetFontSize()
        {
            // The font is not pushed to a hidden view; LoadCompleted and UpdateAsync set it again
            // once the view is shown.
            if (!this.IsVisible)
            {
                return;
            }

            try
            {
                // The setting is passed as a percentage string, for example 120 becomes "120%".
                string fontSize = Properties.Settings.Default.SizeSeries.ToString() + "%";
                this.WebBrowser.InvokeScript("setFontSize", new object[] { fontSize });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Evénement déclenché lorsqe la taille de police utilisée pour les blocs de texte est modifiée.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The hidden TextBox is bound to the SizeSeries setting only to raise this event when
            // it changes; changes during start-up are ignored until the application reports it is
            // initialised.
            if (App.Context == null || !App.Context.IsAppInited)
            {
                return;
            }

            this.SetFontSize();
        }
    }
}
