// IMPORT_PRIORITY:10
core.grid = function () {};
