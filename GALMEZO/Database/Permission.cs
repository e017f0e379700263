/*
 * Maps rows of the Permissions table, each tying a user id to a permission identifier string with
 * an enabled flag. The public string constants are the identifiers. GET_ALL_PERMISSIONS collects
 * them by reflection, so adding a constant is enough to make it appear in that list.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GALMEZO.Database
{
    [Table("Permissions")]
    public class Permission
    {
        public const String USERS_CREATE_AND_EDIT = "AAEA114B-9A09-41C9-82D9-414188E91859";
        public const String USERS_REMOVE = "B07ECEA8-A8AD-4347-8319-FE3B852E90A2";
        public const String USERS_PERMISSIONS_EDIT = "E1650E66-8C78-4250-90A8-7CB5DDFF2705";
        public const String SCENARIOS_CREATE_AND_EDIT_AND_REMOVE = "3C4E35A1-1BCB-4B48-A8C0-A863BFB6675F";
        public const String SCENARIOS_TEAM_SETTINGS = "66B90270-3BAA-4CA8-9E55-B8E1F47530F1";
        public const String SCENARIOS_GAMEBASES_CREATE_AND_EDIT_AND_REMOVE = "7412F112-7337-4CA8-A40D-3A13E8542D6A";
        public const String SOUNDS_GAMEBASES_EDIT_AND_SYNC = "39EF668B-5A5E-4906-B4E8-250D6A17ABF1";
        public const String SOUNDS_GAMESETS_EDIT_AND_SYNC = "0416AF1C-5D30-4EDF-BE01-31957491ACFB";
        public const String MAZESETTINGS_NET_DEVICES_ON_AND_OFF = "0485581E-7D7F-4A4F-A1CA-22CB7D064A8B";
        public const String MAZESETTINGS_NET_DEVICES_EDIT = "A88D104F-85C6-462C-A161-AB39EDDB9045";
        public const String MAZESETTINGS_GAMESETS_EDIT = "CB4B078C-0472-4FF3-8BFB-0BB8944AFF9F";
        public const String MAZESETTINGS_GAMESETS_CHANGE_NUMBER = "CA6DA930-3705-421E-8F16-EC43A8E2D98D";
        public const String SETTINGS_APPEARANCE = "490D563B-E5F9-4FFE-81D7-186F540C46F9";
        public const String SETTINGS_LISTING = "6C8E9F9F-D920-4DBC-BA1A-E540F2EDE31A";
        public const String SETTINGS_SCENARIOS_RESET = "FA2D999F-B9BC-4DF7-A09A-D32FCD89E49D";
        public const String SETTINGS_SOUNDS = "D0A1AEFA-829A-4B07-B0C5-BA5167218757";
        public const String SETTINGS_DASHBOARDS = "41CAD2D3-0F6A-4A8F-8EC5-32365D2277A0";
        public const String SETTINGS_APPLICATION_UPDATE = "A7A79DC1-CBF5-4EE4-8373-08ADD9D096DB";
        public const String SETTINGS_DHCP_ON_AND_OFF = "0CAFAAA7-146F-42C3-AF2E-045FE2B0AD6D";
        public const String SETTINGS_DHCP_EDIT = "E8E0FEE3-9BD3-4D2C-96D6-E0319807129C";
        public const String SETTINGS_RECOVERY = "7EE87392-90AB-4C04-8B92-F79D3BABBB4D";
        public const String SETTINGS_SHARING = "F0763394-064C-4113-98D0-8785F3C851FD";

        /// <summary>
        /// IsLiteral keeps only const fields, so static readonly fields are left out. Because of
        /// the cast, every public const here must be a string, or enumeration throws
        /// InvalidCastException. The query is lazy and runs again on each enumeration, and
        /// reflection gives no fixed order for the fields.
        /// </summary>
        public static IEnumerable<String> GET_ALL_PERMISSIONS()
        {
            return typeof(Permission).GetFields(BindingFlags.Public | BindingFlags.Static)
                                     .Where(f => f.IsLiteral)
                                     .Select(f => (String)f.GetValue(null));
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public Int32 PermissionId { get; set; } = -1;
        [Required]
        public String PermissionGuid { get; set; }
        [Required]
        public Int32 UserId { get; set; }
        [Required]
        public Boolean IsEnabled { get; set; }
    }
}
