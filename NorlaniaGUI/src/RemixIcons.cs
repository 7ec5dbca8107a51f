/*
 * Holds a second, separate set of shared SvgIcon instances, each parsed once from an embedded
 * resource when this class is first used. Every field is initialized together with the others, so
 * the first access parses all of them, and a single resource that fails to parse makes the whole
 * class throw a TypeInitializationException. Each field is one instance shared by every caller.
 * Colour and size are stored in the icon's document when it is drawn, so a draw without a colour
 * reuses the last colour set on that field.
 */
namespace Norlania.GUI
{
    public class RemixIcons : SvgIcon
    {
        /// <summary>
        /// Fields are initialized in declaration order, top to bottom.
        /// </summary>
        public static readonly SvgIcon AddBox = new SvgIcon(Properties.Resources.add_box_line);

        public static readonly SvgIcon ArrowDown = new SvgIcon(Properties.Resources.arrow_down_line);

        public static readonly SvgIcon ArrowDropDown = new SvgIcon(Properties.Resources.arrow_drop_down_line);

        public static readonly SvgIcon ArrowDropLeft = new SvgIcon(Properties.Resources.arrow_drop_left_line);

        public static readonly SvgIcon ArrowGoBack = new SvgIcon(Properties.Resources.arrow_go_back_line);

        public static readonly SvgIcon ArrowGoForward = new SvgIcon(Properties.Resources.arrow_go_forward_line);

        /// <summary>
        /// This Check is separate from MetroIcons.Ok and is built from a different resource,
        /// check_line.
        /// </summary>
        public static readonly SvgIcon Check = new SvgIcon(Properties.Resources.check_line);

        public static readonly SvgIcon Close = new SvgIcon(Properties.Resources.close_line);

        public static readonly SvgIcon ExternalLink = new SvgIcon(Properties.Resources.external_link_line);
        
        public static readonly SvgIcon FileCopy = new SvgIcon(Properties.Resources.file_copy_line);

        public static readonly SvgIcon FileCopy2 = new SvgIcon(Properties.Resources.file_copy_2_line);

        public static readonly SvgIcon LoginCircle = new SvgIcon(Properties.Resources.login_circle_line);

        public static readonly SvgIcon MarkPen = new SvgIcon(Properties.Resources.mark_pen_line);

        public static readonly SvgIcon Eraser = new SvgIcon(Properties.Resources.eraser_line);

        public static readonly SvgIcon Shape = new SvgIcon(Properties.Resources.shape_line);

        public static readonly SvgIcon Clockwise = new SvgIcon(Properties.Resources.clockwise_line);

        public static readonly SvgIcon AntiClockwise = new SvgIcon(Properties.Resources.anticlockwise_2_line);

        /// <summary>
        /// Save3 is the only icon here built from a resource whose name ends in _fill rather than
        /// _line.
        /// </summary>
        public static readonly SvgIcon Save3 = new SvgIcon(Properties.Resources.save_3_fill);
                                                                       
        /// <summary>
        /// File, File2, File3 and File4 each come from their own resource; this File is unrelated
        /// to MetroIcons.File, so the class name must be written out where both are in scope.
        /// </summary>
        public static readonly SvgIcon File = new SvgIcon(Properties.Resources.file_line);
        
        public static readonly SvgIcon File2 = new SvgIcon(Properties.Resources.file_2_line);

        public static readonly SvgIcon File3 = new SvgIcon(Properties.Resources.file_3_line);

        public static readonly SvgIcon File4 = new SvgIcon(Properties.Resources.file_4_line);

        public static readonly SvgIcon FileAdd = new SvgIcon(Properties.Resources.file_add_line);

        public static readonly SvgIcon FileText = new SvgIcon(Properties.Resources.file_text_line);
        
        public static readonly SvgIcon FolderOpen = new SvgIcon(Properties.Resources.folder_open_line);

        public static readonly SvgIcon FolderAdd = new SvgIcon(Properties.Resources.folder_add_line);
        
        public static readonly SvgIcon VideoChat = new SvgIcon(Properties.Resources.video_chat_line);

        public static readonly SvgIcon Building4 = new SvgIcon(Properties.Resources.building_4_line);

        public static readonly SvgIcon Attachment = new SvgIcon(Properties.Resources.attachment_line);
        
        public static readonly SvgIcon Mail = new SvgIcon(Properties.Resources.mail_line);

        public static readonly SvgIcon MailSend = new SvgIcon(Properties.Resources.mail_send_line);

        public static readonly SvgIcon User = new SvgIcon(Properties.Resources.user_line);

        public static readonly SvgIcon UserAdd = new SvgIcon(Properties.Resources.user_add_line);
        
        public static readonly SvgIcon Play = new SvgIcon(Properties.Resources.play_line);

        public static readonly SvgIcon Pause = new SvgIcon(Properties.Resources.pause_line);
        
        /// <summary>
        /// ListOrdered comes from list_ordered, whose name has no _line suffix, unlike most entries
        /// here.
        /// </summary>
        public static readonly SvgIcon ListOrdered = new SvgIcon(Properties.Resources.list_ordered);
    }
}
