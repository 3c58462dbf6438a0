core.util = {};
