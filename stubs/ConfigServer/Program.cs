class ConfigServerMain { static void Main() { } }
