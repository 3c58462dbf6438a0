// IMPORT_PRIORITY:1000 (not ready: left out of the include file)
core.draft = {};
