using System;
using System.Reflection;
using CS.Base.Doc;
using CS.Rescue.Lib;
using RED_StateMachine;

namespace CS.Rescue.Tests
{
    /// <summary>
    /// Opens the control form from behind its key check, on the sample map of a fresh data tree,
    /// and reaches its private members.
    /// </summary>
    static class FormHarness
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        public static Configuration Config()
        {
            return new Configuration
            {
                bRememberMe = true,
                MapVersion = MapVersion.P2016,
                Category = CSCategory.SEC,
                BotType = CsBotType.DIY,
                User = RSUserType.Player,
                CsBot_RDI_File = "User/Rescue/Robot/CsBot.rdi",
                CsBot_BotNRoll_RDI_File = "User/Rescue/Robot/CsBot.rdi",
                RDI_File = "User/Rescue/Robot/CsBot.rdi",
                fieldFile = new FieldFile { FileName = "SampleMap.zip" },
            };
        }

        /// <summary>Saves the configuration where the platform reads it, then loads the form.</summary>
        public static RCJ_ControlForm Open(Action<Configuration> change = null)
        {
            TestData.Fresh();
            GameInfo.World = GameWorld.World1;
            GameInfo.bCoSpaceGame = false;
            Configuration config = Config();
            if (change != null) change(config);
            ObjectXMLSerializer<Configuration>.Save(config, CSF.GetFullFile("Config.xml", CSFolder.Doc));

            var form = new RCJ_ControlForm("not the form's key");
            form.YourKey = form.MyKey;
            form.eventsPort = new DriveControlEvents();
            form.Show();
            Dialogs.Pump(100);
            return form;
        }

        /// <summary>Closes the form, answering its quit question.</summary>
        public static void Close(RCJ_ControlForm form)
        {
            // The radio links are the process's own; the next form must not see them.
            Entities(form).Real_Blue.Close();
            Entities(form).Real_Red.Close();
            using (new Dialogs().Answer("Yes"))
                form.Close();
            Get<ScoreBoardForm>(form, "scoreForm")?.Close();
        }

        public static T Get<T>(object obj, string name)
        {
            FieldInfo field = obj.GetType().GetField(name, Flags);
            if (field != null) return (T)field.GetValue(obj);
            return (T)obj.GetType().GetProperty(name, Flags).GetValue(obj);
        }

        public static void Set(object obj, string name, object value)
        {
            obj.GetType().GetField(name, Flags).SetValue(obj, value);
        }

        /// <summary>Calls one of the form's methods, such as a handler, by name.</summary>
        public static object Call(object obj, string name, params object[] args)
        {
            foreach (MethodInfo method in obj.GetType().GetMethods(Flags))
                if (method.Name == name && method.GetParameters().Length == args.Length)
                    return method.Invoke(obj, args);
            throw new MissingMethodException(name);
        }

        /// <summary>Calls a handler with no sender and empty arguments.</summary>
        public static void Click(object obj, string handler)
        {
            Call(obj, handler, null, EventArgs.Empty);
        }

        public static AllEntities Entities(RCJ_ControlForm form) { return Get<AllEntities>(form, "allEntities"); }
    }
}
