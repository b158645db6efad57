// Glimpse client script: shows the request's Melreza service calls (the glimpse_melreza display) in the HUD.
(function (glimpse) {
    'use strict';
    glimpse.pubsub.subscribe('action.data.initial.changed', function (args) {
        var calls = args.newData.hud.glimpse_melreza['Service calls'],
            html = '<div class="glimpse-hud-section glimpse-hud-section-melreza">' +
                '<div class="glimpse-hud-header">Melreza</div>' +
                '<div class="glimpse-hud-summary">' + calls.Count + ' calls, ' + calls.Duration + ' ms</div>';
        for (var i = 0; i < calls.List.length; i++) {
            html += '<div class="glimpse-hud-detail">' + calls.List[i].Type + '.' + calls.List[i].Method + ' ' + calls.List[i].Length + ' ms</div>';
        }
        glimpse.elements.opener().prepend(html + '</div>');
    });
})(glimpse);
