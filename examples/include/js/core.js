// IMPORT_PRIORITY:100
var core = {};
