/*
 * Holds one shared SvgIcon for each graphic, each parsed from an embedded resource when the class
 * is first used. All the static initializers run together, so the first access to any field parses
 * every SVG listed here. Each field is a single instance used by all callers. SvgIcon changes its
 * document's fill and size on every draw, so a GetImage call without a colour uses whatever colour
 * was last set on that same field, from any caller.
 */
namespace Norlania.GUI
{
    public class MetroIcons : SvgIcon
    {
        /// <summary>
        /// If any resource here fails to parse, the static initialization fails, and every later
        /// access to this class throws a TypeInitializationException.
        /// </summary>
        public static readonly SvgIcon Person = new SvgIcon(Properties.Resources.male);

        public static readonly SvgIcon Office = new SvgIcon(Properties.Resources.building);

        public static readonly SvgIcon Plus = new SvgIcon(Properties.Resources.plus);

        public static readonly SvgIcon Delete = new SvgIcon(Properties.Resources.trash);

        public static readonly SvgIcon Copy = new SvgIcon(Properties.Resources.copy1);

        public static readonly SvgIcon Settings = new SvgIcon(Properties.Resources.cogs);

        public static readonly SvgIcon Document = new SvgIcon(Properties.Resources.file_alt);

        /// <summary>
        /// Ok and MarkActivated are built from the same check resource but are separate instances,
        /// so a colour set on one does not carry over to the other.
        /// </summary>
        public static readonly SvgIcon Ok = new SvgIcon(Properties.Resources.check);

        public static readonly SvgIcon Cross = new SvgIcon(Properties.Resources.times);

        public static readonly SvgIcon Search = new SvgIcon(Properties.Resources.search);

        public static readonly SvgIcon Calendar = new SvgIcon(Properties.Resources.calendar);

        public static readonly SvgIcon CalendarAlt = new SvgIcon(Properties.Resources.calendar_alt);

        public static readonly SvgIcon ZoomIn = new SvgIcon(Properties.Resources.search_plus);

        public static readonly SvgIcon ZoomOut = new SvgIcon(Properties.Resources.search_minus);

        public static readonly SvgIcon Left = new SvgIcon(Properties.Resources.arrow_left1);

        public static readonly SvgIcon Right = new SvgIcon(Properties.Resources.arrow_right1);

        public static readonly SvgIcon Up = new SvgIcon(Properties.Resources.arrow_up);

        public static readonly SvgIcon Down = new SvgIcon(Properties.Resources.arrow_down);

        public static readonly SvgIcon Edit = new SvgIcon(Properties.Resources.edit);

        public static readonly SvgIcon Email = new SvgIcon(Properties.Resources.envelope);

        public static readonly SvgIcon Phone = new SvgIcon(Properties.Resources.phone);

        public static readonly SvgIcon Download = new SvgIcon(Properties.Resources.download);
        
        public static readonly SvgIcon Refresh = new SvgIcon(Properties.Resources.sync_alt);

        public static readonly SvgIcon Label = new SvgIcon(Properties.Resources.tag);

        public static readonly SvgIcon Labels = new SvgIcon(Properties.Resources.tags);

        public static readonly SvgIcon Print = new SvgIcon(Properties.Resources.print);

        /// <summary>
        /// MarkCancelled and MarkActivated form a pair, the ban graphic and the check graphic.
        /// </summary>
        public static readonly SvgIcon MarkCancelled = new SvgIcon(Properties.Resources.ban);
        
        public static readonly SvgIcon MarkActivated = new SvgIcon(Properties.Resources.check);

        public static readonly SvgIcon File = new SvgIcon(Properties.Resources.file);

        public static readonly SvgIcon Table = new SvgIcon(Properties.Resources.table);

        public static readonly SvgIcon Euro = new SvgIcon(Properties.Resources.euro_sign);

        public static readonly SvgIcon PdfFile = new SvgIcon(Properties.Resources.file_pdf);
        
        public static readonly SvgIcon WordFile = new SvgIcon(Properties.Resources.file_word);
        
        public static readonly SvgIcon ExcelFile = new SvgIcon(Properties.Resources.file_excel);
        
        /// <summary>
        /// OpenOfficeFile reuses the generic file_edit graphic rather than one of its own.
        /// </summary>
        public static readonly SvgIcon OpenOfficeFile = new SvgIcon(Properties.Resources.file_edit);
                                                                     
        public static readonly SvgIcon Cases = new SvgIcon(Properties.Resources.briefcase);
        
        /// <summary>
        /// Adding an icon needs a matching entry in Properties.Resources holding SVG bytes; any
        /// other content breaks the whole class as described above.
        /// </summary>
        public static readonly SvgIcon StickyNote = new SvgIcon(Properties.Resources.sticky_note);
    }

}
