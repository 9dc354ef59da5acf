/*
 * Declares a public class with no state; its only member is a parameterless constructor.
 */
namespace WelvoTra {
    using System.Windows.Forms;

    public class ModuleEnum {

        public ModuleEnum() { }

    }
}
