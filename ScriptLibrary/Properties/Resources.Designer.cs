namespace ScriptLibrary.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        internal Resources() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ScriptLibrary.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        public static byte[] AULConnection_script {
            get {
                object obj = ResourceManager.GetObject("AULConnection.script", resourceCulture);
                return ((byte[])(obj));
            }
        }
        public static byte[] BaseCapture_script {
            get {
                object obj = ResourceManager.GetObject("BaseCapture.script", resourceCulture);
                return ((byte[])(obj));
            }
        }
        public static byte[] BasicFlagCapture_script {
            get {
                object obj = ResourceManager.GetObject("BasicFlagCapture.script", resourceCulture);
                return ((byte[])(obj));
            }
        }
        public static byte[] BestOfTheBest_script {
            get {
                object obj = ResourceManager.GetObject("BestOfTheBest.script", resourceCulture);
                return ((byte[])(obj));
            }
        }
        public static byte[] BombPlanting_script {
            get {
                object obj = ResourceManager.GetObject("BombPlanting.script", resourceCulture);
                return ((byte[])(obj));
            }
        }
        public static byte[] Chaos_script {
            get {
                object obj = ResourceManager.GetObject("Chaos.script", resourceCulture);
                return ((byte[])(obj));
            }
        }
        public static byte[] Confrontation_script {
            get {
                object obj = ResourceManager.GetObject("Confrontation.script", resourceCulture);
                return ((byte[])(obj));
            }
        }
        public static byte[] ControlPoints_script {
            get {
                object obj = ResourceManager.GetObject("ControlPoints.script", resourceCulture);
                return ((byte[])(obj));
            }
        }
        public static byte[] EnergizerConnection_script {
            get {
                object obj = ResourceManager.GetObject("EnergizerConnection.script", resourceCulture);
                return ((byte[])(obj));
            }
        }
        public static byte[] EnergyBattle_script {
            get {
                object obj = ResourceManager.GetObject("EnergyBattle.script", resourceCulture);
                return ((byte[])(obj));
            }
        }
        public static byte[] Extermination_script {
            get {
                object obj = ResourceManager.GetObject("Extermination.script", resourceCulture);
                return ((byte[])(obj));
            }
        }
        public static byte[] Feeder_script {
            get {
                object obj = ResourceManager.GetObject("Feeder.script", resourceCulture);
                return ((byte[])(obj));
            }
        }
        public static byte[] Firefight_script {
            get {
                object obj = ResourceManager.GetObject("Firefight.script", resourceCulture);
                return ((byte[])(obj));
            }
        }
        public static byte[] FlagCapture_script {
            get {
                object obj = ResourceManager.GetObject("FlagCapture.script", resourceCulture);
                return ((byte[])(obj));
            }
        }
        public static byte[] Football_script {
            get {
                object obj = ResourceManager.GetObject("Football.script", resourceCulture);
                return ((byte[])(obj));
            }
        }
        public static byte[] Invincible_script {
            get {
                object obj = ResourceManager.GetObject("Invincible.script", resourceCulture);
                return ((byte[])(obj));
            }
        }
        public static byte[] LastHero_script {
            get {
                object obj = ResourceManager.GetObject("LastHero.script", resourceCulture);
                return ((byte[])(obj));
            }
        }
        public static byte[] LonelyZombie_script {
            get {
                object obj = ResourceManager.GetObject("LonelyZombie.script", resourceCulture);
                return ((byte[])(obj));
            }
        }
        public static byte[] OneShot_script {
            get {
                object obj = ResourceManager.GetObject("OneShot.script", resourceCulture);
                return ((byte[])(obj));
            }
        }
        public static string part1 {
            get {
                return ResourceManager.GetString("part1", resourceCulture);
            }
        }
        public static string part2 {
            get {
                return ResourceManager.GetString("part2", resourceCulture);
            }
        }
        public static string part3 {
            get {
                return ResourceManager.GetString("part3", resourceCulture);
            }
        }
        public static string part4 {
            get {
                return ResourceManager.GetString("part4", resourceCulture);
            }
        }
        public static string part5 {
            get {
                return ResourceManager.GetString("part5", resourceCulture);
            }
        }
        public static string part6 {
            get {
                return ResourceManager.GetString("part6", resourceCulture);
            }
        }
        public static string part7 {
            get {
                return ResourceManager.GetString("part7", resourceCulture);
            }
        }
        public static byte[] Radiation_script {
            get {
                object obj = ResourceManager.GetObject("Radiation.script", resourceCulture);
                return ((byte[])(obj));
            }
        }
        public static byte[] RatingBattle_script {
            get {
                object obj = ResourceManager.GetObject("RatingBattle.script", resourceCulture);
                return ((byte[])(obj));
            }
        }
        public static byte[] Spartans_script {
            get {
                object obj = ResourceManager.GetObject("Spartans.script", resourceCulture);
                return ((byte[])(obj));
            }
        }
        public static byte[] Tag_script {
            get {
                object obj = ResourceManager.GetObject("Tag.script", resourceCulture);
                return ((byte[])(obj));
            }
        }
        public static byte[] TurelConnection_script {
            get {
                object obj = ResourceManager.GetObject("TurelConnection.script", resourceCulture);
                return ((byte[])(obj));
            }
        }
        public static byte[] ZombieApocalypse_script {
            get {
                object obj = ResourceManager.GetObject("ZombieApocalypse.script", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
}
