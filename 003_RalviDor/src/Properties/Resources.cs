// Images the code names. The files beside this one are blank placeholders (the product's images
// are not in the tree); they are embedded as RalviDor.Properties.<name>.png / .ico.
namespace RalviDor.Properties {
    using System.Drawing;
    using System.IO;

    internal class Resources {

        private static Stream Open(string fileName) {
            // Returns null when no resource has exactly this name, so a misspelt name only fails
            // when the image is built.
            return typeof(Resources).Assembly.GetManifestResourceStream("RalviDor.Properties." + fileName);
        }

        private static Bitmap Image(string name) {
            // Every access builds a new Bitmap or Icon, which the caller then owns.
            using (Stream stream = Open(name + ".png")) {
                return new Bitmap(stream);
            }
        }

        internal static Icon DN_Icon_transparent_2_32x32 {
            get {
                using (Stream stream = Open("DN_Icon_transparent_2_32x32.ico")) {
                    return new Icon(stream);
                }
            }
        }

        internal static Bitmap Silhouette_grau_414x414 => Image("Silhouette_grau_414x414");

        internal static Bitmap Haken_gruen_24x24_tranparent => Image("Haken_gruen_24x24_tranparent");

        internal static Bitmap trash_inaktive_schwarz_24x24 => Image("trash_inaktive_schwarz_24x24");

        internal static Bitmap plus_schwarz_24x24_tranparent => Image("plus_schwarz_24x24_tranparent");

        internal static Bitmap pfeil_links_schwarz_200x200 => Image("pfeil_links_schwarz_200x200");
    }
}
