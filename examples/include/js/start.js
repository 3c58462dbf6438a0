// IMPORT_PRIORITY:-5
core.start();
